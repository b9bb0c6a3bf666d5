namespace Refactor_Statements {
    partial class ConvertAssignmentPlugIn {
        private System.ComponentModel.IContainer components = null;

        private DevExpress.Refactor.Core.RefactoringProvider rpCompressAssignment;
        private DevExpress.Refactor.Core.RefactoringProvider rpExpandAssignment;

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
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
            this.rpCompressAssignment = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            this.rpExpandAssignment = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpCompressAssignment)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpExpandAssignment)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();

            // 
            // rpCompressAssignment
            // 
            ((DevExpress.CodeRush.Core.ContentProvider)(this.rpCompressAssignment)).ActionHintText = "";
            ((DevExpress.CodeRush.Core.ContentProvider)(this.rpCompressAssignment)).AutoActivate = true;
            ((DevExpress.CodeRush.Core.ContentProvider)(this.rpCompressAssignment)).AutoUndo = true;
            ((DevExpress.CodeRush.Core.PlugInExtension)(this.rpCompressAssignment)).Description = "Compresses a assignment to assignment in short form.";
            ((DevExpress.CodeRush.Core.ContentProvider)(this.rpCompressAssignment)).NeedsSelection = false;
            ((DevExpress.CodeRush.Core.ProviderBase)(this.rpCompressAssignment)).ProviderName = "Compress Assignment";
            ((DevExpress.CodeRush.Core.PlugInExtension)(this.rpCompressAssignment)).Register = true;

            ((DevExpress.CodeRush.Core.RefactoringProviderBase)(this.rpCompressAssignment)).SupportsAsyncMode = false;
            ((DevExpress.CodeRush.Core.ContentProvider)(this.rpCompressAssignment)).CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpCompressAssignment_CheckAvailability);
            ((DevExpress.CodeRush.Core.ContentProvider)(this.rpCompressAssignment)).LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpCompressAssignment_LanguageSupported);
            ((DevExpress.CodeRush.Core.ContentProvider)(this.rpCompressAssignment)).Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpCompressAssignment_Apply);
            ((DevExpress.CodeRush.Core.ContentProvider)(this.rpCompressAssignment)).PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpCompressAssignment_PreparePreview);

            // 
            // rpExpandAssignment
            // 
            ((DevExpress.CodeRush.Core.ContentProvider)(this.rpExpandAssignment)).ActionHintText = "";
            ((DevExpress.CodeRush.Core.ContentProvider)(this.rpExpandAssignment)).AutoActivate = true;
            ((DevExpress.CodeRush.Core.ContentProvider)(this.rpExpandAssignment)).AutoUndo = true;
            ((DevExpress.CodeRush.Core.PlugInExtension)(this.rpExpandAssignment)).Description = "Expands a assignment to assignment in short form.";
            ((DevExpress.CodeRush.Core.ContentProvider)(this.rpExpandAssignment)).NeedsSelection = false;
            ((DevExpress.CodeRush.Core.ProviderBase)(this.rpExpandAssignment)).ProviderName = "Expand Assignment";
            ((DevExpress.CodeRush.Core.PlugInExtension)(this.rpExpandAssignment)).Register = true;

            ((DevExpress.CodeRush.Core.RefactoringProviderBase)(this.rpExpandAssignment)).SupportsAsyncMode = false;
            ((DevExpress.CodeRush.Core.ContentProvider)(this.rpExpandAssignment)).CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpExpandAssignment_CheckAvailability);
            ((DevExpress.CodeRush.Core.ContentProvider)(this.rpExpandAssignment)).LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpCompressAssignment_LanguageSupported);
            ((DevExpress.CodeRush.Core.ContentProvider)(this.rpExpandAssignment)).Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpExpandAssignment_Apply);
            ((DevExpress.CodeRush.Core.ContentProvider)(this.rpExpandAssignment)).PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpExpandAssignment_PreparePreview);

            ((System.ComponentModel.ISupportInitialize)(this.rpCompressAssignment)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpExpandAssignment)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion
    }
}
