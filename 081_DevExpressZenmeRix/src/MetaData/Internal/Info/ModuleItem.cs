using System;

namespace DevExpress.ZenmeRix.MetaData.Internal.Info {
	/// <summary>
	/// An abstract base implementation of <see cref="IModuleItem"/>
	/// </summary>

	internal abstract class ModuleItem : AssemblyItem, IModuleItem {
		private ModuleInfo m_Module;
		//------------------------------------------------------------------------
		//								Constructors
		//------------------------------------------------------------------------
		#region Constructors
		/// <summary>
		/// Initializes a new unset instance.
		/// </summary>
		protected ModuleItem() {}
		/// <summary>
		/// Initializes a new instance using the specified token.
		/// </summary>
		/// <param name="scope">The <see cref="MetaDataScope"/> where the <paramref name="token"/> is defined.</param>
		/// <param name="token">The metadata token that the instance represents from the specified <paramref name="scope"/></param>
		/// <param name="module">The parent <see cref="ModuleInfo"/> instance.</param>
		public ModuleItem(MetaDataScope scope, uint token, ModuleInfo module) :
			base(scope, token, null) {
				// The base is given a null assembly, and the assembly is then copied from the
				// module. A null module therefore throws before any assembly is set.
				if (module == null)
				throw new ArgumentNullException("module");
			this.SetAssembly(module.Assembly);
			this.m_Module = module;
		}
		/// <summary>
		/// Initializes a new instance using the specified <see cref="MetaDataTableRow"/>
		/// </summary>
		/// <param name="scope">The <see cref="MetaDataScope"/> where the <paramref name="row"/> is defined.</param>
		/// <param name="row">The <see cref="MetaDataTableRow"/> where the information is to be retrieved from.</param>
		/// <param name="module">The parent <see cref="ModuleInfo"/> instance.</param>
		public ModuleItem(MetaDataScope scope, MetaDataTableRow row, ModuleInfo module) :
			base(scope, row, null) {
			if (module == null)
				throw new ArgumentNullException("module");
			this.SetAssembly(module.Assembly);
			this.m_Module = module;
		}
		#endregion
		#region IModuleItem Members
		internal ModuleInfo Module {
			get { return this.m_Module; }
		}

		#endregion
		/// <summary>
		/// Derived items can override this to report a different module through IModuleItem, while
		/// the internal Module property always returns the one given to the constructor.
		/// </summary>
		protected virtual IModuleInfo GetModule() {
			return this.m_Module;
		}
		#region IModuleItem interface members
		IModuleInfo IModuleItem.Module {
			get {
				return this.GetModule();
			}
		}
		#endregion
	}
}
