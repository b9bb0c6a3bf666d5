/*
 * Placeholder extension registered by name and category before its package is loaded. It reports
 * its stored category until SetRealExtension attaches a real extension.
 * PlugInExtensionServices.Register calls SetRealExtension when a real extension registers under
 * the same name. After that, the category, parent collection and properties are shared with the
 * real one. RealExtension asks the loader engine to demand-load by FullName when nothing is
 * attached yet.
 */
using System.ComponentModel;
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// This class facilitates the reduction of memory use within the host by storing a proxy
	/// class in the PlugInExtensionCollection instead of a complete plug-in extension.
	/// </summary>
	[ToolboxItem(false)]
	internal class PlugInExtensionProxy : PlugInExtension
	{
		private string _ExtensionCategory;
		private PlugInExtension _RealExtension;

		public PlugInExtensionProxy(string extensionName, string extensionCategory, string displayName, string description)
			: base() {
			_Name = extensionName;
			_ExtensionCategory = extensionCategory;
		}
		protected internal override string ExtensionCategory {
			get {
				if (_RealExtension == null)
					return _ExtensionCategory;
				else
					return _RealExtension.ExtensionCategory;
			}
		}
		internal override bool IsProxy() {
			return true;
		}
		internal override bool RealExtensionValid {
			get {
				return _RealExtension != null;
			}
		}
		internal void SetRealExtension(PlugInExtension extension) {
			_RealExtension = extension;
			// The real extension adopts the proxy's parent collection and the very same
			// PropertyStore instance, so properties registered with the proxy are visible through
			// it.
			_RealExtension.ParentCollection = ParentCollection;
			_RealExtension.SetProperties(Properties);
		}
		internal override PlugInExtension RealExtension {
			get {
				if (_RealExtension == null)
				{
					bool shouldBeRemoved;
					// The demand is expected to make the package register its extension, which
					// fills _RealExtension through SetRealExtension; if that does not happen, the
					// result stays null.
					GetRealExtension(out shouldBeRemoved);
				}
				return _RealExtension;
			}
		}
		internal override DevExpress.CodeRush.Core.PlugInExtension GetRealExtension(out bool shouldBeRemoved) {
			shouldBeRemoved = false;

			DevExpress.CodeRush.Common.DemandResult result = CodeRush.LoaderEngine.Demand(DevExpress.CodeRush.Common.DemandType.PlugInExtension, FullName);

			if (_RealExtension == null)
			{
				// shouldBeRemoved is true only when the loader reports PluginCanNotBeLoaded,
				// telling the caller to drop this proxy.
				shouldBeRemoved = (result & DemandResult.PluginCanNotBeLoaded) == DemandResult.PluginCanNotBeLoaded;
				Diagnostics.LogBase<DevExpress.CodeRush.Diagnostics.Messages.Log>.SendErrorWithStackTrace(string.Format("Demand-loaded plug-in extension '{0}' not set on package load.", FullName));
			}
			return _RealExtension;
		}
	}
}
