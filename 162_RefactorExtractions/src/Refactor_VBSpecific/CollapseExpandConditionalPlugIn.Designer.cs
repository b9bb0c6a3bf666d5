namespace Refactor_VBSpecific {
    partial class CollapseExpandConditionalPlugIn {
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
    System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CollapseExpandConditionalPlugIn));
    this.rpCollapseConditional = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
    this.rpExpandConditional = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
    ((System.ComponentModel.ISupportInitialize)(this.rpCollapseConditional)).BeginInit();
    ((System.ComponentModel.ISupportInitialize)(this.rpExpandConditional)).BeginInit();
    ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
    // 
    // rpCollapseConditional
    // 
    this.rpCollapseConditional.ActionHintText = "";
    this.rpCollapseConditional.AutoActivate = true;
    this.rpCollapseConditional.AutoUndo = true;
    this.rpCollapseConditional.CodeIssueMessage = null;
    this.rpCollapseConditional.Description = "Converts this conditional to a single line statement.";
    this.rpCollapseConditional.NeedsSelection = false;
    this.rpCollapseConditional.ProviderName = "Collapse Conditional";
    this.rpCollapseConditional.Register = true;
    this.rpCollapseConditional.SupportsAsyncMode = false;
    this.rpCollapseConditional.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpCollapseConditional_LanguageSupported);
    this.rpCollapseConditional.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpCollapseConditional_Apply);
    this.rpCollapseConditional.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpCollapseConditional_CheckAvailability);
    this.rpCollapseConditional.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpCollapseConditional_PreparePreview);
    // 
    // rpExpandConditional
    // 
    this.rpExpandConditional.ActionHintText = "";
    this.rpExpandConditional.AutoActivate = true;
    this.rpExpandConditional.AutoUndo = true;
    this.rpExpandConditional.CodeIssueMessage = null;
    this.rpExpandConditional.Description = "Expands this conditional to a full block conditional statement.";
    this.rpExpandConditional.NeedsSelection = false;
    this.rpExpandConditional.ProviderName = "Expand Conditional";
    this.rpExpandConditional.Register = true;
    this.rpExpandConditional.SupportsAsyncMode = false;
    this.rpExpandConditional.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpExpandConditional_LanguageSupported);
    this.rpExpandConditional.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpExpandConditional_Apply);
    this.rpExpandConditional.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpExpandConditional_CheckAvailability);
    this.rpExpandConditional.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpExpandConditional_PreparePreview);
    ((System.ComponentModel.ISupportInitialize)(this.rpCollapseConditional)).EndInit();
    ((System.ComponentModel.ISupportInitialize)(this.rpExpandConditional)).EndInit();
    ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

  }
        #endregion

        private DevExpress.Refactor.Core.RefactoringProvider rpCollapseConditional;
        private DevExpress.Refactor.Core.RefactoringProvider rpExpandConditional;
    }
}
