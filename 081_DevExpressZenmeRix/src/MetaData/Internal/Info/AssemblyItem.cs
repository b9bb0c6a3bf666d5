/*
 * Base for metadata items that belong to an assembly: it keeps the owning AssemblyInfo, given at
 * construction or set later through SetAssembly, and exposes it internally as Assembly and through
 * IAssemblyItem via the overridable GetAssembly.
 */
namespace DevExpress.ZenmeRix.MetaData.Internal.Info {
	internal abstract class AssemblyItem : RowBasedInfo, IAssemblyItem {
		#region members
		private AssemblyInfo m_Assembly;
		#endregion

		#region ctor
		protected AssemblyItem() { }

		public AssemblyItem(MetaDataScope scope, uint token, AssemblyInfo assembly) : base(scope, token) {
			SetAssembly(assembly);
		}
		public AssemblyItem(MetaDataScope scope, MetaDataTableRow row, AssemblyInfo assembly) : base(scope, row) {
			SetAssembly(assembly);
		}
		#endregion
		#region methods
		/// <summary>
		/// The IAssemblyItem.Assembly getter goes through this method, so an override changes what
		/// interface callers see but not the internal Assembly property, which always returns the
		/// stored field.
		/// </summary>
		protected virtual IAssemblyInfo GetAssembly() {
			return m_Assembly;
		}
		internal void SetAssembly(AssemblyInfo assembly) {
			m_Assembly = assembly;
		}
		#endregion

		#region properties
		internal AssemblyInfo Assembly { get { return m_Assembly; } }
		#endregion

		#region IAssemblyItem Members
		IAssemblyInfo IAssemblyItem.Assembly {
			get { return GetAssembly(); }
		}
		#endregion

	}
}
