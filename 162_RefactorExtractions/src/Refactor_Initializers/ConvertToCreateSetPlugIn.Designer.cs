namespace Refactor_Initializers
{
    partial class ConvertToCreateSetPlugIn
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private DevExpress.Refactor.Core.RefactoringProvider rpConverToCreate;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.rpConverToCreate = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpConverToCreate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpConverToCreate
            // 
            this.rpConverToCreate.ActionHintText = "$Convert to Create & Set";
            this.rpConverToCreate.AutoActivate = true;
            this.rpConverToCreate.AutoUndo = true;
            this.rpConverToCreate.Description = "$Converts an object initializer to a default construction followed by a With-blo" +
    "ck containing property initialization.";
            this.rpConverToCreate.ProviderName = "Decompose Initializer";
            this.rpConverToCreate.Register = true;
            this.rpConverToCreate.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpConverToCreate_CheckAvailability);
            this.rpConverToCreate.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpConverToCreate_PreparePreview);
            this.rpConverToCreate.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpConverToCreate_Apply);
            // 
            // ConvertToCreateSetPlugIn
            // 
            this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.ConvertToCreateSetPlugIn_OptionsChanged);
            ((System.ComponentModel.ISupportInitialize)(this.rpConverToCreate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }

        #endregion
    }
}
