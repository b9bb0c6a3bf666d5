/*
 * Root of the metadata info objects: it holds the MetaDataScope the item was read from and turns
 * the abstract BuildDisplayText into strings, with ToString showing generic parameters by name.
 */
using System;
using System.Text;

namespace DevExpress.ZenmeRix.MetaData.Internal.Info {

	internal abstract class BaseInfo : BaseObject, IMetaDataScopeItem, IMetaDataInfo, IDisplayableItem {
		MetaDataScope m_Scope;

		protected BaseInfo() { }

		/// <summary>
		/// A null scope is rejected here; only the protected parameterless constructor leaves Scope
		/// null.
		/// </summary>
		public BaseInfo(MetaDataScope scope) {
			if (scope == null)
				throw new System.ArgumentNullException("scope");
			m_Scope = scope;
		}

		internal MetaDataScope Scope { get { return m_Scope; } }

		public override string ToString() {
			return GetDisplayText(DisplayTextOptions.UseGenericParameterNames);
		}
		public abstract string Name { get; }

		IMetaDataScope IMetaDataScopeItem.Scope {
			get { return m_Scope; }
		}

		#region IDisplayableItem Members

		public string GetDisplayText() {
			return GetDisplayText(DisplayTextOptions.None);
		}
		/// <summary>
		/// The StringBuilder comes from a shared pool and is returned in finally, even when
		/// BuildDisplayText throws, so the text is copied out with ToString before release.
		/// </summary>
		public string GetDisplayText(DisplayTextOptions options) {
			StringBuilder builder = MemoryHelper.RequestStringBuilder();
			try {
				BuildDisplayText(builder, options);
				return builder.ToString();
			}
			finally {
				MemoryHelper.ReleaseStringBuilder(builder);
			}
		}
		public abstract void BuildDisplayText(StringBuilder builder, DisplayTextOptions options);
		#endregion
	}
}
