/*
 * Provides two code actions that toggle the EnableViewState attribute on ASP server controls. One
 * acts on the element at the caret. The other acts on that element's nested server controls, plus
 * the element itself when it qualifies. Both use shared routines: GetChangeParameters decides for
 * each element whether to insert EnableViewState="False" after the tag name or flip an existing
 * value; Apply gathers those edits into one FileChangeCollection and applies them together;
 * PreparePreview draws the same edits. The constructor wires both providers in InitializeComponent
 * before LoadUserInterfaceText replaces their texts.
 */
namespace Refactor_ToggleViewState
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.StructuralParser;
    using DevExpress.Refactor.Core;
    using Replacement = DevExpress.CodeRush.Core.Replacement;

    public class ToggleViewStatePlugIn : DevExpress.CodeRush.PlugInCore.StandardPlugIn
    {
        private const string STR_ENABLE_VIEW_STATE_ATTRIBUTE_NAME = "EnableViewState";
        private const string STR_TRUE = "True";
        private const string STR_FALSE = "False";

        /// <summary>
        /// The container owns both providers and is disposed in Dispose.
        /// </summary>
        private IContainer components;
        private CodeProvider rpToggleViewState;
        private CodeProvider rpToggleViewStateForAllControls;

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }

        #region General routines

        /// <summary>
        /// Requires the caret to lie within the tag name or within one of the element's attributes;
        /// a position outside all of those ranges returns false.
        /// </summary>
        private bool CheckCaretPosition(SourcePoint caret, HtmlElement activeElement)
        {
            SourceRangeCollection ranges = new SourceRangeCollection();
            ranges.Add(activeElement.NameRange);
            foreach (HtmlAttribute attribute in activeElement.Attributes)
            {
                ranges.Add(attribute.Range);
            }

            return CheckCaretPosition(caret, ranges);
        }


        /// <summary>
        /// Returns true at the first range that contains the caret; an empty collection gives
        /// false.
        /// </summary>
        private bool CheckCaretPosition(SourcePoint caret, SourceRangeCollection rangeCollection)
        {
            foreach (SourceRange range in rangeCollection)
            {
                if (range.Contains(caret))
                    return true;
            }

            return false;
        }


        private bool CheckElementAvailability(HtmlElement element)
        {
            // An element qualifies only if AspHelper sees it as a server control and it is not one
            // of the directive kinds listed in IsElementDeprecated.
            if (AspHelper.IsServerControl(element) && !IsElementDeprecated(element))
                return true;

            return false;
        }


        private bool IsElementDeprecated(HtmlElement activeHtmlElement)
        {
            return activeHtmlElement is RegisterDirective ||
                   AspHelper.IsWebHandlerDirective(activeHtmlElement) ||
                   AspHelper.IsApplicationDirective(activeHtmlElement);

        }


        private HtmlElement GetActiveHtmlElement(LanguageElement codeActive)
        {
            // The "as" cast yields null when no HtmlElement is found, and every caller treats null
            // as nothing to do.
            return AspHelper.GetHtmlElementOrParent(codeActive, typeof(HtmlElement)) as HtmlElement;
        }


        private HtmlAttribute FindViewStateAttribute(HtmlElement active)
        {
            foreach (LanguageElement node in active.DetailNodes)
            {
                // The name comparison ignores case, so "enableviewstate" also matches. Only the
                // first matching attribute is returned.
                if (node is HtmlAttribute && string.Compare(node.Name, STR_ENABLE_VIEW_STATE_ATTRIBUTE_NAME, true) == 0)
                    return node as HtmlAttribute;
            }

            return null;
        }


        /// <summary>
        /// A new attribute is always written with the value False. The attribute name and value go
        /// through CorrectCaseForServerControlIfNeeded, using the flag for whether AspHelper sees
        /// the element as an HTML control.
        /// </summary>
        private static void GetChangeParametersForNewAttribute(HtmlElement targetElement, out SourceRange range, out string text)
        {
            bool isNativeElement = AspHelper.IsHtmlControl(targetElement);
            string viewStateName = AspHelper.CorrectCaseForServerControlIfNeeded(isNativeElement, STR_ENABLE_VIEW_STATE_ATTRIBUTE_NAME);
            string falseKeyWord = AspHelper.CorrectCaseForServerControlIfNeeded(isNativeElement, STR_FALSE);

            string space = " ";

            // Before any case correction, the text is ` EnableViewState="False"`. The leading
            // space separates it from the tag name, so `<asp:Label` becomes `<asp:Label
            // EnableViewState="False"`.
            text = string.Format("{0}{1}=\"{2}\"", space, viewStateName, falseKeyWord);
            // An empty range at the end of the name marks a pure insertion; PreparePreview detects
            // it with IsPoint and does not strike it through.
            range = new SourceRange(targetElement.NameRange.End);
        }


        private static void GetChangeParametersForExistedAttribute(HtmlElement targetElement, HtmlAttribute viewStateAttribute, out SourceRange range, out string text)
        {
            range = viewStateAttribute.ValueRange;
            // Only a value equal to "true", ignoring case, becomes False. Any other value,
            // including "false", empty or unrecognised text, becomes True. The replacement covers
            // just the value range, so the surrounding quotes stay.
            text = string.Compare(viewStateAttribute.Value, "true", true) == 0 ?
                   AspHelper.CorrectCaseForServerControlIfNeeded(targetElement, STR_FALSE) :
                   AspHelper.CorrectCaseForServerControlIfNeeded(targetElement, STR_TRUE);
        }


        private void GetChangeParameters(HtmlElement targetElement, out SourceRange range, out string text, out SourcePoint bestCaretPosition)
        {
            range = SourceRange.Empty;
            text = string.Empty;

            HtmlAttribute viewStateAttribute = FindViewStateAttribute(targetElement);
            if (viewStateAttribute == null)
            {
                GetChangeParametersForNewAttribute(targetElement, out range, out text);
                SourceRange changedRange = range.Clone();
                // The caret target is derived from the insertion point with OffsetPoint(0, 1),
                // working on a clone so that range itself is left unchanged.
                bestCaretPosition = changedRange.Start.OffsetPoint(0, 1);
            }
            else
            {
                GetChangeParametersForExistedAttribute(targetElement, viewStateAttribute, out range, out text);
                // When an existing attribute is flipped, the caret target is the start of that
                // attribute.
                bestCaretPosition = viewStateAttribute.Range.Start;
            }
        }


        private void Apply(List<HtmlElement> targetElements)
        {
            // A null or empty list returns before anything is applied, so the caret does not move
            // either.
            if (targetElements == null || targetElements.Count <= 0)
                return;

            Replacement.FileChangeCollection changes = new Replacement.FileChangeCollection();
            SourcePoint caretPosition = SourcePoint.Empty;
            foreach (HtmlElement active in targetElements)
            {
                SourceRange range;
                string text;
                SourcePoint bestCaretPosition;

                GetChangeParameters(active, out range, out text, out bestCaretPosition);


                // Each change is tied to the file of its own element, so the whole batch can be
                // applied through CodeRush.File.ApplyChanges.
                Replacement.FileChange newChange = new Replacement.FileChange(active.FileNode.FilePath, range, text);

                changes.Add(newChange);

                // Only the first element's position is kept. In the all-controls handlers the
                // active element is appended last, so the caret lands on the first nested control.
                if (caretPosition.IsEmpty)
                    caretPosition = bestCaretPosition;
            }

            // All edits are applied in a single call under one name, and the caret is moved only
            // after they have been made.
            CodeRush.File.ApplyChanges(changes, "Toggle View State Attribute", true);
            CodeRush.Caret.MoveTo(caretPosition);
        }

        private void PreparePreview(PrepareContentPreviewEventArgs ea, List<HtmlElement> targetElements)
        {
            TextView textView = ea.TextView;

            foreach (HtmlElement active in targetElements)
            {
                string code;
                SourceRange range;
                SourcePoint bestCaretPosition;
                
                GetChangeParameters(active, out range, out code, out bestCaretPosition);
                // The leading space is trimmed for display only. For an existing attribute, the
                // range is the old value, which is struck through below.
                ea.AddCodePreview(range.Start, code.Trim());
                
                if(!range.IsPoint )
                    ea.AddStrikethrough(range); 
            }
        }

        #endregion

        #region rpToggleViewState

        private void rpToggleViewState_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            // Cleared first so that every early return means the action is not offered.
            ea.Available = false;

            if (ea.SelectionExists)
                return;

            HtmlElement activeHtmlElement = GetActiveHtmlElement(ea.CodeActive);
            if (activeHtmlElement == null)
                return;

            // The caret has to be on the tag name or an attribute, not merely somewhere inside the
            // element.
            if (!CheckCaretPosition(ea.Caret, activeHtmlElement))
                return;

            if (!CheckElementAvailability(activeHtmlElement))
                return;

            ea.Available = true;
        }

        private void rpToggleViewState_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            HtmlElement active = GetActiveHtmlElement(ea.CodeActive);
            if (active == null)
                return;

            List<HtmlElement> Elements = new List<HtmlElement>();
            // The single-element case reuses the list-based Apply by wrapping the element in a
            // one-item list.
            Elements.Add(active);

            Apply(Elements);
        }

        private void rpToggleViewState_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            HtmlElement active = GetActiveHtmlElement(ea.CodeActive);
            if (active == null)
                return;

            List<HtmlElement> Elements = new List<HtmlElement>();
            Elements.Add(active);

            PreparePreview(ea, Elements);
        }

        #endregion

        #region rpToggleViewStateForAllControls

        private void rpToggleViewStateForAllControls_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            HtmlElement activeHtmlElement = GetActiveHtmlElement(ea.CodeActive);
            if (activeHtmlElement == null)
                return;

            // The nested server controls come from AspHelper. The active element is added only if
            // it qualifies on its own, after the nested ones.
            List<HtmlElement> Elements = AspHelper.GetNestedServerControls(activeHtmlElement);
            
            if (CheckElementAvailability(activeHtmlElement))
                Elements.Add(activeHtmlElement);
            
            Apply(Elements);
        }


        private void rpToggleViewStateForAllControls_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            ea.Available = false;

            if (ea.SelectionExists)
                return;
            
            // Razor files are excluded for the all-controls action only. A null CodeActive skips
            // this test and is then caught by the null check below.
            if (ea.CodeActive != null )
            {
                if (SourceModelUtils.IsRazorFile(ea.CodeActive.FileNode))
                    return;
            }
            
            HtmlElement activeHtmlElement = GetActiveHtmlElement(ea.CodeActive);
            if (activeHtmlElement == null)
                return;

            if (!CheckCaretPosition(ea.Caret, activeHtmlElement))
                return;

            List<HtmlElement> Elements = AspHelper.GetNestedServerControls(activeHtmlElement);
            
            // At least one nested server control is required. Whether the active element qualifies
            // on its own is not considered here, although Apply would include it.
            if (Elements.Count <= 0)
                return;

            ea.Available = true;
        }


        private void rpToggleViewStateForAllControls_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            TextView textView = ea.TextView;

            HtmlElement active = GetActiveHtmlElement(ea.CodeActive);
            // Unlike the single-element preview, this one also stops when there is no text view.
            if (active == null || textView == null)
                return;

            List<HtmlElement> Elements = AspHelper.GetNestedServerControls(active);

            // This builds the same list as the matching Apply, so the preview shows exactly the
            // edits that will be made.
            if (CheckElementAvailability(active))
                Elements.Add(active);

            PreparePreview(ea, Elements);
        }
        #endregion

        #region LanguageSupported

        private void rpToggleViewState_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            // Both providers are offered for any language that AspHelper places in the XML family.
            ea.Handled = AspHelper.IsXmlFamilyLanguage(ea.LanguageID);
        }

        private void rpToggleViewStateForAllControls_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            ea.Handled = AspHelper.IsXmlFamilyLanguage(ea.LanguageID);
        }

        #endregion
        
        #region View generated code

        public ToggleViewStatePlugIn()
        {
            // Required for designer support
            InitializeComponent();
            // Must follow InitializeComponent, because both providers are created there.
            LoadUserInterfaceText();
        }

        public void LoadUserInterfaceText()
        {
            this.rpToggleViewState.Description = DevExpress.Refactor.Core.UI.ToggleViewState.Description;
            this.rpToggleViewState.DisplayName = DevExpress.Refactor.Core.UI.ToggleViewState.Name;
            this.rpToggleViewState.ActionHintText = DevExpress.Refactor.Core.UI.ToggleViewState.ActionHintText;

            this.rpToggleViewStateForAllControls.Description = DevExpress.Refactor.Core.UI.ToggleViewStateForAllControls.Description;
            this.rpToggleViewStateForAllControls.DisplayName = DevExpress.Refactor.Core.UI.ToggleViewStateForAllControls.Name;
            this.rpToggleViewStateForAllControls.ActionHintText = DevExpress.Refactor.Core.UI.ToggleViewStateForAllControls.ActionHintText;
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Owned components are disposed only on an explicit dispose; base.Dispose runs in both
            // cases.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ToggleViewStatePlugIn));

            this.rpToggleViewState = new CodeProvider(this.components);
            this.rpToggleViewStateForAllControls = new CodeProvider(this.components);

            ((ISupportInitialize)(this.rpToggleViewState)).BeginInit();
            ((ISupportInitialize)(this.rpToggleViewStateForAllControls)).BeginInit();
            ((ISupportInitialize)(this)).BeginInit();

            // rpToggleViewState
            this.rpToggleViewState.ActionHintText = "$ToggleViewState";
            this.rpToggleViewState.AutoActivate = true;
            this.rpToggleViewState.AutoUndo = true;
            this.rpToggleViewState.Description = "$Adds a ViewState attribute or invert value of existing attribute.";
            this.rpToggleViewState.NeedsSelection = false;
            this.rpToggleViewState.ProviderName = "Toggle ViewState";
            this.rpToggleViewState.Register = true;
            this.rpToggleViewState.SupportsAsyncMode = false;
            this.rpToggleViewState.LanguageSupported += new LanguageSupportedEventHandler(this.rpToggleViewState_LanguageSupported);
            this.rpToggleViewState.Apply += new ApplyRefactoringEventHandler(rpToggleViewState_Apply);
            this.rpToggleViewState.CheckAvailability += new CheckAvailabilityEventHandler(rpToggleViewState_CheckAvailability);
            this.rpToggleViewState.PreparePreview += new PrepareRefactoringPreviewEventHandler(rpToggleViewState_PreparePreview);
            // rpToggleViewStateForAllControls
            this.rpToggleViewStateForAllControls.ActionHintText = "$ToggleViewStateForAllControls";
            this.rpToggleViewStateForAllControls.AutoActivate = true;
            this.rpToggleViewStateForAllControls.AutoUndo = false;
            this.rpToggleViewStateForAllControls.Description = "$Add a ViewState toggle for all controls on the Web Form.";
            this.rpToggleViewStateForAllControls.NeedsSelection = false;
            this.rpToggleViewStateForAllControls.ProviderName = "Toggle ViewState (all Controls)";
            this.rpToggleViewStateForAllControls.Register = true;
            this.rpToggleViewStateForAllControls.SupportsAsyncMode = false;
            this.rpToggleViewStateForAllControls.LanguageSupported += new LanguageSupportedEventHandler(this.rpToggleViewStateForAllControls_LanguageSupported);
            this.rpToggleViewStateForAllControls.Apply += new ApplyRefactoringEventHandler(rpToggleViewStateForAllControls_Apply);
            this.rpToggleViewStateForAllControls.CheckAvailability += new CheckAvailabilityEventHandler(rpToggleViewStateForAllControls_CheckAvailability);
            this.rpToggleViewStateForAllControls.PreparePreview += new PrepareRefactoringPreviewEventHandler(rpToggleViewStateForAllControls_PreparePreview);

            ((ISupportInitialize)(this.rpToggleViewState)).EndInit();
            ((ISupportInitialize)(this.rpToggleViewStateForAllControls)).EndInit();
            ((ISupportInitialize)(this)).EndInit();
        }
        #endregion
        #endregion
    }
}
