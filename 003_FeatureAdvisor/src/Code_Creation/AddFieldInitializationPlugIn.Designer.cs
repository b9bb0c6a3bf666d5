namespace Code_Creation
{
    partial class AddFieldInitializationPlugIn
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.cpAddInitialization = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            this.cpAddInitializationThroughParameter = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpAddInitialization)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpAddInitializationThroughParameter)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // cpAddInitialization
            // 
            this.cpAddInitialization.ActionHintText = "Add Initialization";
            this.cpAddInitialization.ApplicationSphere.CodeMoving = false;
            this.cpAddInitialization.ApplicationSphere.CodeSimplification = false;
            this.cpAddInitialization.ApplicationSphere.MemberSignature = false;
            this.cpAddInitialization.AutoActivate = true;
            this.cpAddInitialization.AutoUndo = true;
            this.cpAddInitialization.BeginGroup = false;
            this.cpAddInitialization.CodeIssueMessage = null;
            this.cpAddInitialization.Description = "Adds an initialization of this field or property to each constructor in active ty" +
                "pe.";
            this.cpAddInitialization.NeedsSelection = false;
            this.cpAddInitialization.ParentMenu = null;
            this.cpAddInitialization.ProviderName = "Add Initialization";
            this.cpAddInitialization.Register = true;
            this.cpAddInitialization.RequiresSubMenuChoice = false;
            this.cpAddInitialization.Image = null;
            this.cpAddInitialization.SupportsAsyncMode = false;
            this.cpAddInitialization.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpAddInitialization_CheckAvailability);
            this.cpAddInitialization.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpAddInitialization_Apply);
            this.cpAddInitialization.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.cpAddInitialization_PreparePreview);
            // 
            // cpAddInitializationThroughParameter
            // 
            this.cpAddInitializationThroughParameter.ActionHintText = "Add Initialization (through parameter)";
            this.cpAddInitializationThroughParameter.ApplicationSphere.CodeMoving = false;
            this.cpAddInitializationThroughParameter.ApplicationSphere.CodeSimplification = false;
            this.cpAddInitializationThroughParameter.ApplicationSphere.MemberSignature = false;
            this.cpAddInitializationThroughParameter.AutoActivate = true;
            this.cpAddInitializationThroughParameter.AutoUndo = false;
            this.cpAddInitializationThroughParameter.BeginGroup = false;
            this.cpAddInitializationThroughParameter.CodeIssueMessage = null;
            this.cpAddInitializationThroughParameter.Description = "Adds an initialization of this field or property to each constructor in active ty" +
                "pe.";
            this.cpAddInitializationThroughParameter.NeedsSelection = false;
            this.cpAddInitializationThroughParameter.ParentMenu = null;
            this.cpAddInitializationThroughParameter.ProviderName = "Add Initialization (through parameter)";
            this.cpAddInitializationThroughParameter.Register = true;
            this.cpAddInitializationThroughParameter.RequiresSubMenuChoice = false;
            this.cpAddInitializationThroughParameter.Image = null;
            this.cpAddInitializationThroughParameter.SupportsAsyncMode = false;
            this.cpAddInitializationThroughParameter.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpAddInitializationThroughParameter_CheckAvailability);
            this.cpAddInitializationThroughParameter.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpAddInitializationThroughParameter_Apply);
            this.cpAddInitializationThroughParameter.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.cpAddInitializationThroughParameter_PreparePreview);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpAddInitialization)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpAddInitializationThroughParameter)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }

        #endregion

        private DevExpress.CodeRush.Core.CodeProvider cpAddInitialization;
        private DevExpress.CodeRush.Core.CodeProvider cpAddInitializationThroughParameter;
    }
}
