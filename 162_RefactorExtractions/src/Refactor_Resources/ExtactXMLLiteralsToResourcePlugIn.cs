/*
 * The plug-in class ties CodeRush's plug-in lifecycle to the extract-XML refactoring provider. The
 * initialize and finalize overrides only call the base class, and the provider's user-visible text
 * comes from UI string resources.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.XPath;

namespace Refactor_Resources {
	using EnvDTE;
	using DevExpress.CodeRush.Core;
	using DevExpress.CodeRush.PlugInCore;
	using DevExpress.CodeRush.StructuralParser;
	using DevExpress.Refactor.Core;
	using static DevExpress.Refactor.Core.UI;
	using DevExpress.Refactor.Diagnostics;

	public partial class ExtactXMLLiteralsToResourcePlugIn : StandardPlugIn {
		#region InitializePlugIn
		public override void InitializePlugIn() {
			base.InitializePlugIn();
		}
		#endregion
		#region FinalizePlugIn
		public override void FinalizePlugIn() {
			base.FinalizePlugIn();
		}
		#endregion
		#region LoadUserInterfaceText
		/// <summary>
		/// This must run after InitializeComponent, which creates rpExractXML, and it replaces the
		/// placeholder strings that InitializeComponent assigns.
		/// </summary>
		public void LoadUserInterfaceText() {
			rpExractXML.DisplayName = UI.ExtactXMLLiteralsToResource.Name;
			rpExractXML.Description = UI.ExtactXMLLiteralsToResource.Description;
			rpExractXML.ActionHintText = UI.ExtactXMLLiteralsToResource.ActionHintText;
		}
		#endregion
	}
}
