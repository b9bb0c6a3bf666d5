/*
 * Deletes a class member that CodeRush flags with the code issue "Unused member". Availability
 * needs RemoveMemberHelper.IsValidSelection to pass and the issue to be reported for the element's
 * counterpart from LiteModelUtils.FindElementInSnapshotStructure. Event-handler methods and
 * partial members are excluded. Apply deletes the member's full block cut range, and the preview
 * strikes through the range built from its leading comments and content.
 */
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;

namespace Refactor_RemoveRedundantElement
{

    public class RemoveUnusedMember : StandardPlugIn
    {
        private IContainer components;
        private DevExpress.Refactor.Core.RefactoringProvider cpRemoveUnusedMember;

        public RemoveUnusedMember()
        {
            InitializeComponent();
            // InitializeComponent sets CodeIssueMessage to null, so this assignment must follow it
            // for the message to stick.
            cpRemoveUnusedMember.CodeIssueMessage = "Unused member";
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(RemoveUnusedMember));
            cpRemoveUnusedMember = new DevExpress.Refactor.Core.RefactoringProvider(components);
            ((ISupportInitialize)(cpRemoveUnusedMember)).BeginInit();
            ((ISupportInitialize)(this)).BeginInit();
            cpRemoveUnusedMember.ActionHintText = "";
            cpRemoveUnusedMember.AutoActivate = true;
            cpRemoveUnusedMember.AutoUndo = true;
            cpRemoveUnusedMember.ApplicationSphere.MemberSignature = true;
            cpRemoveUnusedMember.CodeIssueMessage = null;
            cpRemoveUnusedMember.Description = "Removes redundant member.";
            cpRemoveUnusedMember.NeedsSelection = false;
            cpRemoveUnusedMember.ParentMenu = null;
            cpRemoveUnusedMember.ProviderName = "Remove Unused Member";
            cpRemoveUnusedMember.Register = true;
            cpRemoveUnusedMember.RequiresSubMenuChoice = false;
            cpRemoveUnusedMember.SupportsAsyncMode = false;
            cpRemoveUnusedMember.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(cpRemoveUnusedMember_CheckAvailability);
            cpRemoveUnusedMember.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(cpRemoveUnusedMember_Apply);
            cpRemoveUnusedMember.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(cpRemoveUnusedMember_PreparePreview);
            ((ISupportInitialize)(cpRemoveUnusedMember)).EndInit();
            ((ISupportInitialize)(this)).EndInit();
        }

        #region InitializePlugIn/FinalizePlugIn
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }
        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }
        #endregion

        bool IsAvailable(CheckContentAvailabilityEventArgs ea)
        {
            if (!RemoveMemberHelper.IsValidSelection(ea))
                return false;

            // The issue check uses the snapshot-structure counterpart of the element rather than
            // ea.Element itself.
            IElement snapshotElement = LiteModelUtils.FindElementInSnapshotStructure(ea.Element);
            if (!CodeRush.Content.IsAvailable("Unused member", snapshotElement))
                return false;

            DevExpress.CodeRush.StructuralParser.Method method = ea.Element as Method;
            // Event handlers are not offered for removal even when reported unused.
            if (method != null && method.IsEventHandler())
                return false;

            // A null element or one that is not a Member yields false here, so only partial
            // members are excluded.
            if ((ea.Element as Member)?.IsPartial ?? false)
                return false;

            return true;
        }

        private void cpRemoveUnusedMember_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            ea.Available = IsAvailable(ea);
        }

        private void cpRemoveUnusedMember_Apply(object sender, ApplyContentEventArgs ea)
        {
            var member = ea.Element as Member;
            if (member == null)
                return;
            // Apply calls GetFullBlockCutRange with its default parts, while the preview names
            // LeadingComments and Content explicitly.
            var range = member.GetFullBlockCutRange();
            ea.TextDocument.DeleteText(range);
        }

        private void cpRemoveUnusedMember_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            var member = ea.Element as Member;
            if (member == null)
                return;
            var range = member.GetFullBlockCutRange(BlockElements.LeadingComments | BlockElements.Content);
            ea.AddStrikethrough(range);
        }
    }

}
