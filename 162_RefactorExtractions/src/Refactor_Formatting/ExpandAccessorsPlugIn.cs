/*
 * Offers expand refactorings that spread a single-line property getter, setter or event add/remove
 * accessor onto several lines. Three providers share one apply, preview and language handler. Each
 * provider has its own availability handler, which calls CheckAvailability with the accessor kind
 * it covers. Apply and preview both find the active accessor and build its expanded text while the
 * single-line accessor rule is set to false. Apply then replaces the accessor in the document, and
 * preview shows the new text beside a strikethrough of the old range. LoadUserInterfaceText relies
 * on InitializeComponent having created the providers first.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using System.ComponentModel;
namespace Refactor_Formatting
{
	public class ExpandAccessorsPlugIn : StandardPlugIn
	{
        private RefactoringProvider rpExpandGetter;
        private RefactoringProvider rpExpandSetter;
        private RefactoringProvider rpExpandAccessor;
        private IContainer components;

        public ExpandAccessorsPlugIn()
		{
			InitializeComponent();
            LoadUserInterfaceText();
        }
        /// <summary>
        /// Replaces the "$"-prefixed designer text of the getter and setter providers with resource
        /// text; the accessor provider keeps its designer strings.
        /// </summary>
        public void LoadUserInterfaceText() {
            this.rpExpandGetter.DisplayName = DevExpress.Refactor.Core.UI.ExpandGetter.Name;
            this.rpExpandGetter.Description = DevExpress.Refactor.Core.UI.ExpandGetter.Description;
            this.rpExpandGetter.ActionHintText = DevExpress.Refactor.Core.UI.ExpandGetter.Name;

            this.rpExpandSetter.DisplayName = DevExpress.Refactor.Core.UI.ExpandSetter.Name;
            this.rpExpandSetter.Description = DevExpress.Refactor.Core.UI.ExpandSetter.Description;
            this.rpExpandSetter.ActionHintText = DevExpress.Refactor.Core.UI.ExpandSetter.Name;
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExpandAccessorsPlugIn));
            this.rpExpandGetter = new RefactoringProvider(this.components);
            this.rpExpandSetter = new RefactoringProvider(this.components);
            this.rpExpandAccessor = new RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpExpandGetter)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpExpandSetter)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpExpandAccessor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpExpandGetter
            // 
            this.rpExpandGetter.ActionHintText = "$Expand Getter";
            this.rpExpandGetter.AutoActivate = true;
            this.rpExpandGetter.AutoUndo = true;
            this.rpExpandGetter.CodeIssueMessage = null;
            this.rpExpandGetter.Description = "$Expands single-line getter code onto multiple lines.";
            this.rpExpandGetter.NeedsSelection = false;
            this.rpExpandGetter.ProviderName = "Expand Getter";
            this.rpExpandGetter.Register = true;
            this.rpExpandGetter.SupportsAsyncMode = false;
            this.rpExpandGetter.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpExpandAccessor_LanguageSupported);
            this.rpExpandGetter.Apply += new ApplyRefactoringEventHandler(this.rpExpandAccessor_Apply);
            this.rpExpandGetter.CheckAvailability += new CheckAvailabilityEventHandler(this.rpExpandGetter_CheckAvailability);
            this.rpExpandGetter.PreparePreview += new PrepareRefactoringPreviewEventHandler(this.rpExpandAccessor_PreparePreview);
            // 
            // rpExpandSetter
            // 
            this.rpExpandSetter.ActionHintText = "$Expand Setter";
            this.rpExpandSetter.AutoActivate = true;
            this.rpExpandSetter.AutoUndo = true;
            this.rpExpandSetter.CodeIssueMessage = null;
            this.rpExpandSetter.Description = "$Expands single-line setter code onto multiple lines.";
            this.rpExpandSetter.NeedsSelection = false;
            this.rpExpandSetter.ProviderName = "Expand Setter";
            this.rpExpandSetter.Register = true;
            this.rpExpandSetter.SupportsAsyncMode = false;
            this.rpExpandSetter.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpExpandAccessor_LanguageSupported);
            this.rpExpandSetter.Apply += new ApplyRefactoringEventHandler(this.rpExpandAccessor_Apply);
            this.rpExpandSetter.CheckAvailability += new CheckAvailabilityEventHandler(this.rpExpandSetter_CheckAvailability);
            this.rpExpandSetter.PreparePreview += new PrepareRefactoringPreviewEventHandler(this.rpExpandAccessor_PreparePreview);
            // 
            // rpExpandAccessor
            // 
            this.rpExpandAccessor.ActionHintText = "";
            this.rpExpandAccessor.AutoActivate = true;
            this.rpExpandAccessor.AutoUndo = true;
            this.rpExpandAccessor.CodeIssueMessage = null;
            this.rpExpandAccessor.Description = "Expands single-line event accessor code onto multiple lines.";
            this.rpExpandAccessor.NeedsSelection = false;
            this.rpExpandAccessor.ProviderName = "Expand Accessor";
            this.rpExpandAccessor.Register = true;
            this.rpExpandAccessor.SupportsAsyncMode = false;
            this.rpExpandAccessor.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpExpandAccessor_LanguageSupported);
            this.rpExpandAccessor.Apply += new ApplyRefactoringEventHandler(this.rpExpandAccessor_Apply);
            this.rpExpandAccessor.CheckAvailability += new CheckAvailabilityEventHandler(this.rpExpandAccessor_CheckAvailability);
            this.rpExpandAccessor.PreparePreview += new PrepareRefactoringPreviewEventHandler(this.rpExpandAccessor_PreparePreview);
            ((System.ComponentModel.ISupportInitialize)(this.rpExpandGetter)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpExpandSetter)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpExpandAccessor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion
        #endregion

        /// <summary>
        /// True only for add and remove accessors, the kinds the event accessor provider checks;
        /// getters and setters give false.
        /// </summary>
        private bool IsEventAccessor(LanguageElementType accessorType)
        {
            return (accessorType == LanguageElementType.AddAccessor
                        || accessorType == LanguageElementType.RemoveAccessor);
        }
        /// <summary>
        /// Checks run in order and stop at the first failure. Property kinds need a valid property
        /// element and valid property attributes on the accessor. Event kinds need the element to
        /// sit inside an event and skip the attribute test. Both need a single-line active accessor
        /// of the given kind and a selection and caret that fit it. For example, a Getter call on
        /// an element that is not a valid property returns false before any accessor lookup.
        /// </summary>
        private bool CheckAvailability(DevExpress.Refactor.Core.CheckAvailabilityEventArgs ea, LanguageElementType accessorType)
        {
            LanguageElement element = ea.Element;
            if (element == null)
                return false;

            if(!IsEventAccessor(accessorType))
            {
                if (!AccessorHelper.IsValidProperty(element))
                    return false;
            }
            //if we're being called for an event accessor, we're only available if our element is within an event
            else if (element.GetParent(LanguageElementType.Event) == null)
            {
                return false;
            }

            Accessor accessor = AccessorHelper.GetActiveAccessor(ea.Element, accessorType);
            if(accessor == null)
                return false;

            if (!AccessorHelper.IsSingleLineAccessor(accessor))
                return false;

            if (!IsEventAccessor(accessorType))
            {
                if (!AccessorHelper.AreValidPropertyAttributes(accessor))
                    return false;
            }

            if (!AccessorHelper.IsValidAccessorSelection(accessor, ea.TextView.Selection, ea.Caret))
                return false;

            return true;
        }

        /// <summary>
        /// Looks up the active accessor with no kind, so the same method serves all three
        /// providers; a null accessor is logged and nothing is changed.
        /// </summary>
        private void ApplyRefactoring(ApplyRefactoringEventArgs ea)
        {
            Accessor accessor = AccessorHelper.GetActiveAccessor(ea.Element);
            if(accessor == null)
            {
                DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("Active Accessor is null.");
                return;
            }

            // ExpandAccessor and ReplaceAccessorCode run while the single-line accessor rule is
            // set to false; the changer lives only for this block.
            using(DevExpress.CodeRush.StructuralParser.CodeStyle.Formatting.IRuleChanger IRuleChanger =
                CodeRush.CodeStyle.Formatting.GetRuleChanger(ParserLanguage.FromString(CodeRush.Language.Active)))
            {
                IRuleChanger.AddRuleValue("Place simple accessor on single line", false);
                string accessorCode = AccessorHelper.ExpandAccessor(accessor);

                AccessorHelper.ReplaceAccessorCode(ea.TextDocument, accessor, accessorCode);
            }
        }

        private void rpExpandGetter_CheckAvailability(object sender, DevExpress.Refactor.Core.CheckAvailabilityEventArgs ea)
        {
            ea.Available = CheckAvailability(ea, LanguageElementType.Getter);
        }
        private void rpExpandSetter_CheckAvailability(object sender, DevExpress.Refactor.Core.CheckAvailabilityEventArgs ea)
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
            using(DevExpress.CodeRush.StructuralParser.CodeStyle.Formatting.IRuleChanger ruleChanger =
                CodeRush.CodeStyle.Formatting.GetRuleChanger(ParserLanguage.FromString(CodeRush.Language.Active)))
            {
                ruleChanger.AddRuleValue("Place simple accessor on single line", false);
                string accessorCode = AccessorHelper.ExpandAccessor(accessor);
                // Tags in the generated text are removed before the preview shows it;
                // ApplyRefactoring passes its text to ReplaceAccessorCode without this step.
                CodeRush.StrUtil.RemoveTagsForPreview(ref accessorCode);

                // The expanded text is placed at the top of the old range, and the whole old range
                // is struck through.
                ea.AddCodePreview(orgRange.Top, accessorCode);
                ea.AddStrikethrough(orgRange);
            }
        }
        /// <summary>
        /// Add is tried before remove; Available becomes true if either passes and is otherwise
        /// left unchanged.
        /// </summary>
        private void rpExpandAccessor_CheckAvailability(object sender, DevExpress.CodeRush.Core.CheckContentAvailabilityEventArgs ea)
        {
            if (CheckAvailability(ea, LanguageElementType.AddAccessor))
                ea.Available = true;
            else if (CheckAvailability(ea, LanguageElementType.RemoveAccessor))
                ea.Available = true;
        }
        private void rpExpandAccessor_Apply(object sender, DevExpress.CodeRush.Core.ApplyContentEventArgs ea)
        {
            ApplyRefactoring(ea);
        }
        /// <summary>
        /// All three providers share this handler, which claims any language except the one with ID
        /// "Basic".
        /// </summary>
        private void rpExpandAccessor_LanguageSupported(DevExpress.CodeRush.Core.LanguageSupportedEventArgs ea) {
            ea.Handled = ea.LanguageID != "Basic";
        }
        private void rpExpandAccessor_PreparePreview(object sender, DevExpress.CodeRush.Core.PrepareContentPreviewEventArgs ea)
        {
            PreparePreview(ea);
        }
	}
}
