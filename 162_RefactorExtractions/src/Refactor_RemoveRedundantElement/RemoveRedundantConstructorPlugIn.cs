/*
 * Offers two refactorings, one for a redundant constructor and one for a redundant destructor.
 * Each checks the selection through RemoveMemberHelper and then its own named code issue. Both
 * providers share the same Apply and PreparePreview handlers, which work on any Method element.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.StructuralParser;
using System.CodeDom;

namespace Refactor_RemoveRedundantElement {
  public class RemoveRedundantConstructorPlugIn : StandardPlugIn {
    private System.ComponentModel.IContainer components;
    private DevExpress.Refactor.Core.RefactoringProvider cpRemoveConstructor;
    private DevExpress.Refactor.Core.RefactoringProvider cpRemoveDestructor;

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

    #region RemoveRedundantConstructorPlugIn
    public RemoveRedundantConstructorPlugIn() {
      InitializeComponent();
      // These are set after InitializeComponent, which assigns null to both messages; the reverse
      // order would leave them null.
      cpRemoveConstructor.CodeIssueMessage = "Redundant constructor";
      cpRemoveDestructor.CodeIssueMessage = "Redundant destructor";
    }
    #endregion

    private void cpRemoveConstructor_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
      // Is the content provider available in this context?
      if (!RemoveMemberHelper.IsValidSelection(ea))
        return;

      if (CodeRush.Content.IsAvailable("Redundant constructor", ea.Element))
        ea.Available = true;
    }

    private void cpRemoveDestructor_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
      // Is the content provider available in this context?
      if (!RemoveMemberHelper.IsValidSelection(ea))
        return;

      if (CodeRush.Content.IsAvailable("Redundant destructor", ea.Element))
        ea.Available = true;
    }

    private void cpRemoveConstructor_Apply(object sender, ApplyContentEventArgs ea) {
      // The destructor provider also lands here, so this handler covers both cases. Any element
      // that is not a Method is ignored.
      Method current = ea.Element as Method;
      if (current == null)
        return;

      // BlockElements.All makes the cut take in the member's whole block, not just its body.
      SourceRange removeRange = current.GetFullBlockCutRange(BlockElements.All);
      ea.TextDocument.DeleteText(removeRange);
    }

    private void cpRemoveConstructor_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
      Method current = ea.Element as Method;
      if (current == null)
        return;

      SourceRange range = RemoveMemberHelper.GetMemberCutRange(current);
      ea.AddStrikethrough(range);
    }

    protected override void Dispose(bool disposing) {
      if (disposing && components != null)
        components.Dispose();
      base.Dispose(disposing);
    }

    /// <summary>
    /// The destructor provider is wired to the constructor's Apply and PreparePreview handlers.
    /// </summary>
    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RemoveRedundantConstructorPlugIn));
      this.cpRemoveConstructor = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
      this.cpRemoveDestructor = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.cpRemoveConstructor)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.cpRemoveDestructor)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      // 
      // cpRemoveConstructor
      // 
      this.cpRemoveConstructor.ActionHintText = "";
      this.cpRemoveConstructor.ApplicationSphere.CodeMoving = false;
      this.cpRemoveConstructor.ApplicationSphere.CodeSimplification = true;
      this.cpRemoveConstructor.ApplicationSphere.MemberSignature = false;
      this.cpRemoveConstructor.AutoActivate = true;
      this.cpRemoveConstructor.AutoUndo = true;
      this.cpRemoveConstructor.CodeIssueMessage = null;
      this.cpRemoveConstructor.Description = "Removes redundant empty parameterless constructor.";
      this.cpRemoveConstructor.NeedsSelection = false;
      this.cpRemoveConstructor.ParentMenu = null;
      this.cpRemoveConstructor.ProviderName = "Remove Redundant Constructor";
      this.cpRemoveConstructor.Register = true;
      this.cpRemoveConstructor.RequiresSubMenuChoice = false;
      this.cpRemoveConstructor.SupportsAsyncMode = false;
      this.cpRemoveConstructor.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpRemoveConstructor_CheckAvailability);
      this.cpRemoveConstructor.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpRemoveConstructor_Apply);
      this.cpRemoveConstructor.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.cpRemoveConstructor_PreparePreview);
      // 
      // cpRemoveDestructor
      // 
      this.cpRemoveDestructor.ActionHintText = "";
      this.cpRemoveDestructor.ApplicationSphere.CodeMoving = false;
      this.cpRemoveDestructor.ApplicationSphere.CodeSimplification = true;
      this.cpRemoveDestructor.ApplicationSphere.MemberSignature = false;
      this.cpRemoveDestructor.AutoActivate = true;
      this.cpRemoveDestructor.AutoUndo = true;
      this.cpRemoveDestructor.CodeIssueMessage = null;
      this.cpRemoveDestructor.Description = "Removes redundant empty desctructor.";
      this.cpRemoveDestructor.NeedsSelection = false;
      this.cpRemoveDestructor.ParentMenu = null;
      this.cpRemoveDestructor.ProviderName = "Remove Redundant Destructor";
      this.cpRemoveDestructor.Register = true;
      this.cpRemoveDestructor.RequiresSubMenuChoice = false;
      this.cpRemoveDestructor.SupportsAsyncMode = false;
      this.cpRemoveDestructor.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpRemoveDestructor_CheckAvailability);
      this.cpRemoveDestructor.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpRemoveConstructor_Apply);
      this.cpRemoveDestructor.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.cpRemoveConstructor_PreparePreview);
      ((System.ComponentModel.ISupportInitialize)(this.cpRemoveConstructor)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.cpRemoveDestructor)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
    }
  }
}
