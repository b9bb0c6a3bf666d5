/*
 * Offers collapse refactorings for property getters, setters and event add/remove accessors, which
 * put a multi-line accessor body on one line. InitializeComponent creates three providers that
 * share handlers. Each provider has its own availability handler, and each of these calls
 * CheckAvailability with one accessor kind. Apply and preview both find the active accessor and
 * build its collapsed text while chosen formatting rules are set. Apply writes that text into the
 * document, and preview shows it over a strikethrough of the old range. The constructor must run
 * InitializeComponent before LoadUserInterfaceText, because the second writes to providers the
 * first creates.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using System.ComponentModel;
namespace Refactor_Formatting
{
	public class CollapseAccessorsPlugIn : StandardPlugIn
	{
        private RefactoringProvider rpCollapseGetter;
        private RefactoringProvider rpCollapseSetter;
        private RefactoringProvider rpCollapseAccessor;
        private IContainer components;

        public CollapseAccessorsPlugIn()
		{
			InitializeComponent();
            LoadUserInterfaceText();
        }
        /// <summary>
        /// Overwrites the "$"-prefixed display name, description and hint set in
        /// InitializeComponent for the getter and setter providers with text from the UI resource
        /// classes; the accessor provider keeps its designer values.
        /// </summary>
        public void LoadUserInterfaceText() {
            this.rpCollapseGetter.DisplayName = DevExpress.Refactor.Core.UI.CollapseGetter.Name;
            this.rpCollapseGetter.Description = DevExpress.Refactor.Core.UI.CollapseGetter.Description;
            this.rpCollapseGetter.ActionHintText = DevExpress.Refactor.Core.UI.CollapseGetter.Name;

            this.rpCollapseSetter.DisplayName = DevExpress.Refactor.Core.UI.CollapseSetter.Name;
            this.rpCollapseSetter.Description = DevExpress.Refactor.Core.UI.CollapseSetter.Description;
            this.rpCollapseSetter.ActionHintText = DevExpress.Refactor.Core.UI.CollapseSetter.Name;
        }
		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
		}
		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}
        #region CodeRush generated code -- do not modify
        #region initialization
        private void InitializeComponent() {
            this.components = new Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CollapseAccessorsPlugIn));
            this.rpCollapseGetter = new RefactoringProvider(this.components);
            this.rpCollapseSetter = new RefactoringProvider(this.components);
            this.rpCollapseAccessor = new RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpCollapseGetter)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpCollapseSetter)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpCollapseAccessor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpCollapseGetter
            // 
            this.rpCollapseGetter.ActionHintText = "$Collapse Getter";
            this.rpCollapseGetter.AutoActivate = true;
            this.rpCollapseGetter.AutoUndo = true;
            this.rpCollapseGetter.CodeIssueMessage = null;
            this.rpCollapseGetter.Description = "$Collapses simple getter code onto a single line.";
            this.rpCollapseGetter.NeedsSelection = false;
            this.rpCollapseGetter.ProviderName = "Collapse Getter";
            this.rpCollapseGetter.Register = true;
            this.rpCollapseGetter.SupportsAsyncMode = false;
            this.rpCollapseGetter.LanguageSupported += new LanguageSupportedEventHandler(rpCollapseAccessor_LanguageSupported);
            this.rpCollapseGetter.Apply += new ApplyRefactoringEventHandler(this.rpCollapseAccessor_Apply);
            this.rpCollapseGetter.CheckAvailability += new CheckAvailabilityEventHandler(this.rpCollapseGetter_CheckAvailability);
            this.rpCollapseGetter.PreparePreview += new PrepareRefactoringPreviewEventHandler(this.rpCollapseAccessor_PreparePreview);
            // 
            // rpCollapseSetter
            // 
            this.rpCollapseSetter.ActionHintText = "$Collapse Setter";
            this.rpCollapseSetter.AutoActivate = true;
            this.rpCollapseSetter.AutoUndo = true;
            this.rpCollapseSetter.CodeIssueMessage = null;
            this.rpCollapseSetter.Description = "$Collapses simple setter code onto a single line.";
            this.rpCollapseSetter.NeedsSelection = false;
            this.rpCollapseSetter.ProviderName = "Collapse Setter";
            this.rpCollapseSetter.Register = true;
            this.rpCollapseSetter.SupportsAsyncMode = false;
            this.rpCollapseSetter.LanguageSupported += new LanguageSupportedEventHandler(rpCollapseAccessor_LanguageSupported);
            this.rpCollapseSetter.Apply += new ApplyRefactoringEventHandler(this.rpCollapseAccessor_Apply);
            this.rpCollapseSetter.CheckAvailability += new CheckAvailabilityEventHandler(this.rpCollapseSetter_CheckAvailability);
            this.rpCollapseSetter.PreparePreview += new PrepareRefactoringPreviewEventHandler(this.rpCollapseAccessor_PreparePreview);
            // 
            // rpCollapseAccessor
            // 
            this.rpCollapseAccessor.ActionHintText = "";
            this.rpCollapseAccessor.AutoActivate = true;
            this.rpCollapseAccessor.AutoUndo = true;
            this.rpCollapseAccessor.CodeIssueMessage = null;
            this.rpCollapseAccessor.Description = "Collapses simple add or remove accessor's code onto a single line.";
            this.rpCollapseAccessor.NeedsSelection = false;
            this.rpCollapseAccessor.ProviderName = "Collapse Accessor";
            this.rpCollapseAccessor.Register = true;
            this.rpCollapseAccessor.SupportsAsyncMode = false;
            this.rpCollapseAccessor.LanguageSupported += new LanguageSupportedEventHandler(rpCollapseAccessor_LanguageSupported);
            this.rpCollapseAccessor.Apply += new ApplyRefactoringEventHandler(this.rpCollapseAccessor_Apply);
            this.rpCollapseAccessor.CheckAvailability += new CheckAvailabilityEventHandler(this.rpCollapseAccessor_CheckAvailability);
            this.rpCollapseAccessor.PreparePreview += new PrepareRefactoringPreviewEventHandler(this.rpCollapseAccessor_PreparePreview);
            ((System.ComponentModel.ISupportInitialize)(this.rpCollapseGetter)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpCollapseSetter)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpCollapseAccessor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion
        #endregion

        /// <summary>
        /// Runs four tests in order and stops at the first that fails: an active accessor of the
        /// given kind exists, it spans more than one line, its body holds at most one node, and the
        /// selection and caret fit it.
        /// </summary>
        private bool CheckAvailability(DevExpress.Refactor.Core.CheckAvailabilityEventArgs ea, LanguageElementType accessorType)
        {
            Accessor accessor = AccessorHelper.GetActiveAccessor(ea.Element, accessorType);
            if(accessor == null)
                return false;

            if (!AccessorHelper.IsMultiLineAccessor(accessor))
                return false;

            if (!AccessorHelper.ContainsSingleNodeOrNoNodes(accessor))
                return false;

            if (!AccessorHelper.IsValidAccessorSelection(accessor, ea.TextView.Selection, ea.Caret))
                return false;

            return true;
        }

        /// <summary>
        /// Looks up the active accessor without a kind, so one method serves all three providers; a
        /// null result is logged and leaves the document untouched.
        /// </summary>
        private void ApplyRefactoring(ApplyRefactoringEventArgs ea)
        {
            Accessor accessor = AccessorHelper.GetActiveAccessor(ea.Element);
            if(accessor == null)
            {
                DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("Active Accessor is null.");
                return;
            }

            // The rule values are set on a changer that lives only for this block, so
            // CollapseAccessor and ReplaceAccessorCode both run with them in effect.
            using(DevExpress.CodeRush.StructuralParser.CodeStyle.Formatting.IRuleChanger IRuleChanger =
                CodeRush.CodeStyle.Formatting.GetRuleChanger(ParserLanguage.FromString(CodeRush.Language.Active)))
            {
                IRuleChanger.AddRuleValue("Place simple accessor on single line", true);
                IRuleChanger.AddRuleValue("Place open brace on new line for lambda expressions", true);
                IRuleChanger.AddRuleValue("Place open brace on new line for anonymous methods", true);
                IRuleChanger.AddRuleValue("Place simple anonymous method on single line", true);
                string accessorCode = AccessorHelper.CollapseAccessor(accessor);

                AccessorHelper.ReplaceAccessorCode(ea.TextDocument, accessor, accessorCode);
            }
        }

        private void rpCollapseGetter_CheckAvailability(object sender, DevExpress.Refactor.Core.CheckAvailabilityEventArgs ea)
        {
            ea.Available = CheckAvailability(ea, LanguageElementType.Getter);
        }
        private void rpCollapseSetter_CheckAvailability(object sender, DevExpress.Refactor.Core.CheckAvailabilityEventArgs ea)
        {
            ea.Available = CheckAvailability(ea, LanguageElementType.Setter);
        }
        private void PreparePreview(DevExpress.CodeRush.Core.PrepareContentPreviewEventArgs ea)
        {
            Accessor accessor = AccessorHelper.GetActiveAccessor(ea.Element);
            if(accessor == null)
                return;

            // make a copy of the range of the accessor:
            // that's the range we need to grey out
            SourceRange orgRange = accessor.Range.Clone();
            // Only the single-line accessor rule is set here, while ApplyRefactoring also sets the
            // lambda and anonymous method rules.
            using(DevExpress.CodeRush.StructuralParser.CodeStyle.Formatting.IRuleChanger ruleChanger =
                CodeRush.CodeStyle.Formatting.GetRuleChanger(ParserLanguage.FromString(CodeRush.Language.Active)))
            {
                ruleChanger.AddRuleValue("Place simple accessor on single line", true);
                string accessorCode = AccessorHelper.CollapseAccessor(accessor);

                // The collapsed text is shown at the top of the old range, and the whole old range
                // is struck through.
                ea.AddCodePreview(orgRange.Top, accessorCode);
                ea.AddStrikethrough(orgRange);
            }
        }
        /// <summary>
        /// Tries the add kind first and the remove kind only if that fails; Available becomes true
        /// when either passes and is otherwise left as it was.
        /// </summary>
        private void rpCollapseAccessor_CheckAvailability(object sender, DevExpress.CodeRush.Core.CheckContentAvailabilityEventArgs ea)
        {
            if (CheckAvailability(ea, LanguageElementType.AddAccessor))
                ea.Available = true;
            else if (CheckAvailability(ea, LanguageElementType.RemoveAccessor))
                ea.Available = true;
        }
        /// <summary>
        /// Every provider uses this handler, which claims any language except the one with ID
        /// "Basic".
        /// </summary>
        private void rpCollapseAccessor_LanguageSupported(DevExpress.CodeRush.Core.LanguageSupportedEventArgs ea) {
            ea.Handled = ea.LanguageID != "Basic";
        }
        private void rpCollapseAccessor_Apply(object sender, DevExpress.CodeRush.Core.ApplyContentEventArgs ea)
        {
            ApplyRefactoring(ea);
        }
        private void rpCollapseAccessor_PreparePreview(object sender, DevExpress.CodeRush.Core.PrepareContentPreviewEventArgs ea)
        {
            PreparePreview(ea);
        }
	}
}
