using System.ComponentModel;
using DevExpress.Refactor.Core;
namespace Refactor_InlineMethod
{
    public partial class InlineMethodPlugIn
    {
        #region Component Designer generated code
        private IContainer components = null;
        private RefactoringProvider rpInlineMethod;
        private RefactoringProvider rpInlineMethodAndDelete;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            rpInlineMethod = new RefactoringProvider(components);
            rpInlineMethodAndDelete = new RefactoringProvider(components);
            ((ISupportInitialize)(rpInlineMethod)).BeginInit();
            ((ISupportInitialize)(rpInlineMethodAndDelete)).BeginInit();
            ((ISupportInitialize)(this)).BeginInit();
            // 
            // rpInlineMethod
            // 
            this.rpInlineMethod.ActionHintText = "";
            this.rpInlineMethod.ApplicationSphere.CodeMoving = true;
            this.rpInlineMethod.ApplicationSphere.CodeSimplification = false;
            this.rpInlineMethod.ApplicationSphere.MemberSignature = true;
            this.rpInlineMethod.AutoActivate = true;
            this.rpInlineMethod.AutoUndo = false;
            this.rpInlineMethod.CodeIssueMessage = null;
            this.rpInlineMethod.Description = "Puts the method's body into the body of its caller(s).";
            this.rpInlineMethod.Image = null;
            this.rpInlineMethod.NeedsSelection = false;
            this.rpInlineMethod.ParentMenu = null;
            this.rpInlineMethod.ProviderName = "Inline Method";
            this.rpInlineMethod.Register = true;
            this.rpInlineMethod.RequiresSubMenuChoice = false;
            this.rpInlineMethod.SupportsAsyncMode = true;
            this.rpInlineMethod.CheckAvailability += new CheckAvailabilityEventHandler(rpInlineMethod_CheckAvailability);
            this.rpInlineMethod.LanguageSupported += this.rpInlineMethod_LanguageSupported;
            this.rpInlineMethod.Apply += new ApplyRefactoringEventHandler(rpInlineMethod_Apply);
            this.rpInlineMethod.PreparePreview += new PrepareRefactoringPreviewEventHandler(rpInlineMethod_PreparePreview);
            // 
            // rpInlineMethodAndDelete
            // 
            this.rpInlineMethodAndDelete.ActionHintText = "Inline Method";
            this.rpInlineMethodAndDelete.ApplicationSphere.CodeMoving = true;
            this.rpInlineMethodAndDelete.ApplicationSphere.CodeSimplification = false;
            this.rpInlineMethodAndDelete.ApplicationSphere.MemberSignature = true;
            this.rpInlineMethodAndDelete.AutoActivate = true;
            this.rpInlineMethodAndDelete.AutoUndo = false;
            this.rpInlineMethodAndDelete.CodeIssueMessage = null;
            this.rpInlineMethodAndDelete.Description = "Puts the method's body into the body of its caller(s) and removes the method.";
            this.rpInlineMethodAndDelete.Image = null;
            this.rpInlineMethodAndDelete.NeedsSelection = false;
            this.rpInlineMethodAndDelete.ParentMenu = null;
            this.rpInlineMethodAndDelete.ProviderName = "Inline Method (and delete)";
            this.rpInlineMethodAndDelete.Register = true;
            this.rpInlineMethodAndDelete.RequiresSubMenuChoice = false;
            this.rpInlineMethodAndDelete.SupportsAsyncMode = true;
            this.rpInlineMethodAndDelete.CheckAvailability += new CheckAvailabilityEventHandler(rpInlineMethodAndDelete_CheckAvailability);
            this.rpInlineMethodAndDelete.LanguageSupported += this.rpInlineMethod_LanguageSupported;
            this.rpInlineMethodAndDelete.Apply += new ApplyRefactoringEventHandler(rpInlineMethodAndDelete_Apply);
            this.rpInlineMethodAndDelete.PreparePreview += new PrepareRefactoringPreviewEventHandler(rpInlineMethodAndDelete_PreparePreview);
            ((ISupportInitialize)(rpInlineMethod)).EndInit();
            ((ISupportInitialize)(rpInlineMethodAndDelete)).EndInit();
            ((ISupportInitialize)(this)).EndInit();

        }
        #endregion
    }
}
