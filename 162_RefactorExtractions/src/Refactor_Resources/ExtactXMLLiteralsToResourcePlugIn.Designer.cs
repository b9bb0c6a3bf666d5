using System.ComponentModel;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Core;
using DevExpress.Refactor.Core;
namespace Refactor_Resources{
	partial class ExtactXMLLiteralsToResourcePlugIn{
		private IContainer components = null;
		public ExtactXMLLiteralsToResourcePlugIn() {
			InitializeComponent();
			LoadUserInterfaceText();
		}
		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.rpExractXML = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpExractXML)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.rpExractXML.ActionHintText = "$Extract XML Literals";
			this.rpExractXML.AutoActivate = true;
			this.rpExractXML.AutoUndo = false;
			this.rpExractXML.Description = "$Extracts this XML literal to a resource file.";
			this.rpExractXML.ProviderName = "Extract XML Literal to Resource";
			this.rpExractXML.Register = true;
			this.rpExractXML.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpExractXML_CheckAvailability);
			this.rpExractXML.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpExractXML_PreparePreview);
			this.rpExractXML.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpExractXML_Apply);
			((System.ComponentModel.ISupportInitialize)(this.rpExractXML)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		#endregion
		DevExpress.Refactor.Core.RefactoringProvider rpExractXML;
	}
}
