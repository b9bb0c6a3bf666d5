/*
 * Offers a code provider that turns a protected or protected internal member of a sealed type into
 * a private member. The designer-built provider calls three handlers:
 * cpMakePrivate_CheckAvailability decides whether the action is offered at the caret,
 * cpMakePrivate_PreparePreview shows the keyword swap, and cpMakePrivate_Apply performs it. The
 * availability handler is the only place that checks visibility, override status and sealing.
 * Apply and preview re-read the member from their own event arguments.
 */
using System;
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Extensions;

namespace Code_Helpers
{
	public class MakeMemberPrivatePlugIn : StandardPlugIn
	{
        private System.ComponentModel.IContainer components;
        private DevExpress.CodeRush.Core.CodeProvider cpMakePrivate;

        public MakeMemberPrivatePlugIn()
        {
            InitializeComponent();
            // This runs after InitializeComponent because that method sets CodeIssueMessage to
            // null, which would overwrite a message assigned earlier.
            cpMakePrivate.CodeIssueMessage = "Protected member in sealed type will be private";
        }

		// ZenmeRix-generated code...
        #region InitializePlugIn
		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
		}
        #endregion
        #region FinalizePlugIn
		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}
        #endregion

        #region CheckAvailability
        private void cpMakePrivate_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            DevExpress.CodeRush.StructuralParser.Member member = ea.MethodOrProperty;
            if (member == null) return;
            // Overrides are skipped because an override must keep the visibility of the member it
            // overrides, so making it private would not compile.
            if (member.IsOverride) return;
            // Any other visibility, such as public, internal or private, leaves the action
            // unavailable.
            if ((member.Visibility != MemberVisibility.Protected) && (member.Visibility != MemberVisibility.ProtectedInternal)) return;
            
            TypeDeclaration typeDeclaration = member.GetParentTypeDeclaration() as TypeDeclaration;
            if (typeDeclaration == null) return;
            if (!typeDeclaration.IsSealed) return;

            // The caret must lie between the member's start and the end of its name, so in
            // "protected void Run() { ... }" it is offered on "protected void Run" but not inside
            // the body.
            SourceRange searchRange = new SourceRange(member.Range.Start, member.NameRange.End);
            if (!searchRange.Contains(ea.Caret)) return;

            ea.Available = true;			
        }
        #endregion

        #region Apply
        private void cpMakePrivate_Apply(object sender, ApplyContentEventArgs ea)
        {
            DevExpress.CodeRush.StructuralParser.Member member = ea.MethodOrProperty;
            if (member == null) return;

            // The result is private whatever the member's earlier visibility, because the sealed
            // and protected checks happen only at availability time.
            CodeRush.Source.ChangeVisibility(member, MemberVisibility.Private);
        }
        #endregion

        #region PreparePreview
        private void cpMakePrivate_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            DevExpress.CodeRush.StructuralParser.Member member = ea.MethodOrProperty;
            if (member == null) return;

            string visibility;
            // The keyword text comes from the active language, so the preview matches the language
            // of the file.
            CodeRush.Language.GetVisibility(MemberVisibility.Private, out visibility);

            // The current visibility keyword is struck through, and the new keyword is shown at
            // that keyword's start.
            ea.AddStrikethrough(member.VisibilityRange);
            ea.AddCodePreview(member.VisibilityRange.Start, visibility);
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MakeMemberPrivatePlugIn));
            this.cpMakePrivate = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.cpMakePrivate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // cpMakePrivate
            // 
            this.cpMakePrivate.ActionHintText = "Make Private";
            this.cpMakePrivate.AutoActivate = true;
            this.cpMakePrivate.AutoUndo = true;
            this.cpMakePrivate.CodeIssueMessage = null;
            this.cpMakePrivate.Description = "Makes this member private as it is treated in a sealed class.";
            this.cpMakePrivate.NeedsSelection = false;
            this.cpMakePrivate.ProviderName = "Make Member Private";
            this.cpMakePrivate.Register = true;
            this.cpMakePrivate.SupportsAsyncMode = false;
            this.cpMakePrivate.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpMakePrivate_CheckAvailability);
            this.cpMakePrivate.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpMakePrivate_Apply);
            this.cpMakePrivate.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.cpMakePrivate_PreparePreview);
            ((System.ComponentModel.ISupportInitialize)(this.cpMakePrivate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion
	}
}
