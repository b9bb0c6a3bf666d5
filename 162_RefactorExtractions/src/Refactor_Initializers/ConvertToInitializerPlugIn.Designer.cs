namespace Refactor_Initializers
{
    partial class ConvertToInitializerPlugIn
    {
        private System.ComponentModel.IContainer components;
        private DevExpress.Refactor.Core.RefactoringProvider rpConvertToInitilizer;

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.rpConvertToInitilizer = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpConvertToInitilizer)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpConvertToInitilizer
            // 
            this.rpConvertToInitilizer.ActionHintText = "$Convert to Initializer";
            this.rpConvertToInitilizer.ApplicationSphere.CodeMoving = false;
            this.rpConvertToInitilizer.ApplicationSphere.CodeSimplification = true;
            this.rpConvertToInitilizer.ApplicationSphere.MemberSignature = false;
            this.rpConvertToInitilizer.AutoActivate = true;
            this.rpConvertToInitilizer.AutoUndo = true;
            this.rpConvertToInitilizer.CodeIssueMessage = null;
            this.rpConvertToInitilizer.Description = "$Converts a default constructor call immediately followed by object initialization into an object initializer.";
            this.rpConvertToInitilizer.NeedsSelection = false;
            this.rpConvertToInitilizer.ParentMenu = null;
            this.rpConvertToInitilizer.ProviderName = "Convert to Initializer";
            this.rpConvertToInitilizer.Register = true;
            this.rpConvertToInitilizer.RequiresSubMenuChoice = false;
            this.rpConvertToInitilizer.SupportsAsyncMode = false;
            this.rpConvertToInitilizer.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpConvertToInitilizer_CheckAvailability);
            this.rpConvertToInitilizer.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpConvertToInitilizer_LanguageSupported);
            this.rpConvertToInitilizer.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpConvertToInitilizer_Apply);
            this.rpConvertToInitilizer.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpConvertToInitilizer_PreparePreview);
            ((System.ComponentModel.ISupportInitialize)(this.rpConvertToInitilizer)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }

        #endregion
    }
}
