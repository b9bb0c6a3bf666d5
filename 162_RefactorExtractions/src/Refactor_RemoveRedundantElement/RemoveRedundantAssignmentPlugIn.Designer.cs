using DevExpress.CodeRush.Core;
using DevExpress.Refactor.Core;

namespace Refactor_RemoveRedundantElement
{
    public partial class RemoveRedundantAssignmentPlugIn
    {
        #region Component Designer generated code
        /// <summary>
        /// Required by the Component Designer.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private RefactoringProvider rpRemoveAssignment;
        private RefactoringProvider rpInitializeConditionally;

        /// <summary>
        /// Required by designer support - do not modify
        /// the following method.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RemoveRedundantAssignmentPlugIn));
            this.rpRemoveAssignment = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            this.rpInitializeConditionally = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpRemoveAssignment)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpInitializeConditionally)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpRemoveAssignment
            // 
            this.rpRemoveAssignment.ActionHintText = "$Remove Assignment";
            this.rpRemoveAssignment.ApplicationSphere.CodeMoving = false;
            this.rpRemoveAssignment.ApplicationSphere.CodeSimplification = true;
            this.rpRemoveAssignment.ApplicationSphere.MemberSignature = false;
            this.rpRemoveAssignment.AutoActivate = true;
            this.rpRemoveAssignment.AutoUndo = true;
            this.rpRemoveAssignment.CodeIssueMessage = null;
            this.rpRemoveAssignment.Description = "$Removes redundant initialization of a variable.";
            this.rpRemoveAssignment.NeedsSelection = false;
            this.rpRemoveAssignment.ParentMenu = null;
            this.rpRemoveAssignment.ProviderName = "Remove Redundant Assignment";
            this.rpRemoveAssignment.Register = true;
            this.rpRemoveAssignment.RequiresSubMenuChoice = false;
            this.rpRemoveAssignment.SupportsAsyncMode = false;
            this.rpRemoveAssignment.CheckAvailability += new CheckAvailabilityEventHandler(this.rpRemoveAssignment_CheckAvailability);
            this.rpRemoveAssignment.Apply += new ApplyRefactoringEventHandler(this.rpRemoveAssignment_Apply);
            this.rpRemoveAssignment.PreparePreview += new PrepareRefactoringPreviewEventHandler(this.rpRemoveAssignment_PreparePreview);
            // 
            // rpInitializeConditionally
            // 
            this.rpInitializeConditionally.ActionHintText = "Initialize Conditionally";
            this.rpInitializeConditionally.ApplicationSphere.CodeMoving = false;
            this.rpInitializeConditionally.ApplicationSphere.CodeSimplification = false;
            this.rpInitializeConditionally.ApplicationSphere.MemberSignature = false;
            this.rpInitializeConditionally.AutoActivate = true;
            this.rpInitializeConditionally.AutoUndo = true;
            this.rpInitializeConditionally.CodeIssueMessage = null;
            this.rpInitializeConditionally.Description = "Moves the initialization to an else block of the subsequent conditional expressi" +
                "on.";
            this.rpInitializeConditionally.NeedsSelection = false;
            this.rpInitializeConditionally.ParentMenu = null;
            this.rpInitializeConditionally.ProviderName = "Initialize Conditionally";
            this.rpInitializeConditionally.Register = true;
            this.rpInitializeConditionally.RequiresSubMenuChoice = false;
            this.rpInitializeConditionally.SupportsAsyncMode = false;
            this.rpInitializeConditionally.CheckAvailability += new CheckAvailabilityEventHandler(this.rpInitializeConditionally_CheckAvailability);
            this.rpInitializeConditionally.Apply += new ApplyRefactoringEventHandler(this.rpRemoveAssignment_Apply);
            this.rpInitializeConditionally.PreparePreview += new PrepareRefactoringPreviewEventHandler(this.rpInitializeConditionally_PreparePreview);
            ((System.ComponentModel.ISupportInitialize)(this.rpRemoveAssignment)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpInitializeConditionally)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }

        #endregion
    }
}
