using DevExpress.CodeRush.Core;

namespace CR_ImportNamespace {
  partial class ImportNamespacePlugin {
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      this.cpImportNamespace = new DevExpress.CodeRush.Core.CodeProvider(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.cpImportNamespace)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      // 
      // cpImportNamespace
      // 
      this.cpImportNamespace.ActionHintText = "";
      this.cpImportNamespace.ApplicationSphere.CodeMoving = false;
      this.cpImportNamespace.ApplicationSphere.CodeSimplification = false;
      this.cpImportNamespace.ApplicationSphere.MemberSignature = false;
      this.cpImportNamespace.AutoActivate = true;
      this.cpImportNamespace.AutoUndo = false;
      this.cpImportNamespace.CodeIssueMessage = null;
      this.cpImportNamespace.Description = "Imports the appropriate namespace and assembly reference for the identifier at t" +
    "he caret.";
      this.cpImportNamespace.Image = null;
      this.cpImportNamespace.NeedsSelection = false;
      this.cpImportNamespace.ParentMenu = null;
      this.cpImportNamespace.ProviderName = STR_ImportNamespace;
      this.cpImportNamespace.Register = true;
      this.cpImportNamespace.RequiresSubMenuChoice = false;
      this.cpImportNamespace.SupportsAsyncMode = true;
      this.cpImportNamespace.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpImportNamespace_CheckAvailability);
      this.cpImportNamespace.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.cpImportNamespace_LanguageSupported);
      this.cpImportNamespace.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpImportNamespace_Apply);
      ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.cpImportNamespace)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

    }

    #endregion

    private CodeProvider cpImportNamespace;
  }
}
