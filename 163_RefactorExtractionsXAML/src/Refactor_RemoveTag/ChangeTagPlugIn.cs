/*
 * Offers, in ASP-language documents, a way to rename both halves of a paired tag at once.
 * Availability becomes a smart tag only when the caret sits in, or the selection exactly covers,
 * the start or end tag name of an element that has a close tag, and automatic tag renaming is not
 * active. Applying it links the start-name range, a computed end-name range and, for server
 * controls, the matching Register directive's TagName value as linked identifiers. It then selects
 * the name under the caret. The preview highlights the same two tag ranges that CheckAvailability
 * and Apply compute.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Core.ASP;
using DevExpress.Refactor.Diagnostics;

namespace Refactor_RemoveTag
{
    public class ChangeTagPlugIn : DevExpress.CodeRush.PlugInCore.StandardPlugIn
    {
        /// <summary>
        /// Created and wired to the four event handlers in InitializeComponent, so it is null until
        /// that method has run.
        /// </summary>
        private DevExpress.CodeRush.Core.CodeProvider rpChangeTag;
        private System.ComponentModel.IContainer components;
        public ChangeTagPlugIn()
        {
            InitializeComponent();
            // Must run after InitializeComponent because it writes to rpChangeTag; it overwrites
            // the "$"-prefixed designer text with the UI resource strings.
            LoadUserInterfaceText();
        }

        private void LoadUserInterfaceText()
        {
            this.rpChangeTag.Description = UI.ChangeTag.Description;
            this.rpChangeTag.DisplayName = UI.ChangeTag.Name;
            this.rpChangeTag.ActionHintText = UI.ChangeTag.Name;
        }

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

        /// <summary>
        /// Builds the provider, registers it with AutoUndo on, and hooks CheckAvailability,
        /// PreparePreview, LanguageSupported and Apply; BeginInit/EndInit bracket the property
        /// setup.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.rpChangeTag = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpChangeTag)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpChangeTag
            // 
            this.rpChangeTag.ActionHintText = "$Change Tag";
            this.rpChangeTag.AutoActivate = true;
            this.rpChangeTag.AutoUndo = true;
            this.rpChangeTag.Description = "$Changes a <tag></tag> pair to a user-specified tag.";
            this.rpChangeTag.ProviderName = "Change Tag";
            this.rpChangeTag.Register = true;
            this.rpChangeTag.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpChangeTag_CheckAvailability);
            this.rpChangeTag.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpChangeTag_PreparePreview);
            this.rpChangeTag.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpChangeTag_LanguageSupported);
            this.rpChangeTag.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpChangeTag_Apply);
            ((System.ComponentModel.ISupportInitialize)(this.rpChangeTag)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }

        /// <summary>
        /// Returns false for null input, ASP directives, elements with no enclosing HtmlElement and
        /// elements without a close tag; otherwise it tests the selection or the caret against the
        /// start and end tag-name ranges.
        /// </summary>
        private bool IsCaretAtPairedTag(LanguageElement element, TextViewSelection selection, SourcePoint caretPos) {
            if(element == null)
                return false;
            if(element is AspDirective)
                return false;
            HtmlElement htmlElement = GetActiveHtmlElement(element);
            if(htmlElement == null)
                return false;
            if(!htmlElement.HasCloseTag)
                return false;
            SourceRange startTagRange = GetStartTagRange(htmlElement);
            SourceRange endTagRange = GetEndTagRange(htmlElement, startTagRange);
            // A non-empty selection takes precedence: the caret position is then ignored and only
            // an exact range match counts.
            if(selection != null && selection.Exists) {
                SourceRange logicalRange = selection.LogicalRange;
                return logicalRange == startTagRange || logicalRange == endTagRange;
            }
            return startTagRange.Contains(caretPos) || endTagRange.Contains(caretPos);
        }

        /// <summary>
        /// Gathers every range to be edited together into one collection and adds it to the
        /// container with default linking and propagation off; it does nothing if any argument is
        /// null.
        /// </summary>
        private void AddRanges(SourceFile file, HtmlElement htmlElement, SourceRange startTagRange, SourceRange endTagRange, IMultiDocumentLinkedIdentifierContainter container) {
            if(file == null || htmlElement == null || container == null)
                return;
            FileSourceRangeCollection ranges = new FileSourceRangeCollection();
            AddTagsRanges(file, startTagRange, endTagRange, ranges);
            AddRegisterDirectiveRanges(file, htmlElement, ranges);
            container.AddRange(ranges, LinkType.Default, Propagation.Off);
        }
        /// <summary>
        /// Only server controls get an extra range. Each AspDirective is checked in order, and the
        /// loop stops after adding the first Register directive whose TagName value equals the
        /// element's tag name (ordinal, case-sensitive comparison).
        /// </summary>
        private void AddRegisterDirectiveRanges(SourceFile file, HtmlElement htmlElement, FileSourceRangeCollection ranges) {
            if(!(htmlElement is ServerControlElement))
                return;
            LanguageElementCollection registers = CodeRush.Refactoring.FindAllLanguageElements(file, LanguageElementType.AspDirective);
            if(registers == null || registers.Count == 0)
                return;
            string tagName = ((ServerControlElement)htmlElement).TagName;
            for(int i = 0; i < registers.Count; i++){
                RegisterDirective directive = registers[i] as RegisterDirective;
                if(directive == null)
                    continue;
                XmlAttribute attribute = directive.Attributes["TagName"] as XmlAttribute;
                if(attribute == null)
                    continue;
                if(tagName == attribute.Value) {
                    ranges.Add(new FileSourceRange(file, attribute.ValueRange));
                    return;
                }
            }
        }
        private void AddTagsRanges(SourceFile file, SourceRange startTagRange, SourceRange endTagRange, FileSourceRangeCollection ranges) {
            ranges.Add(new FileSourceRange(file, startTagRange));
            ranges.Add(new FileSourceRange(file, endTagRange));
        }
        /// <summary>
        /// Returns the element itself when it is an HtmlElement, or else its DocumentElement
        /// parent; it yields null when that parent is missing or is not an HtmlElement.
        /// </summary>
        private HtmlElement GetActiveHtmlElement(LanguageElement element) {
            if(element == null)
                return null;
            HtmlElement htmlElement = element as HtmlElement;
            if(htmlElement == null)
                return element.GetParent(LanguageElementType.DocumentElement) as HtmlElement;
            return htmlElement;
        }
        /// <summary>
        /// The end-name range is derived, not parsed. It assumes the closing name has the start
        /// name's length, sits on the element's last line, and ends one character before the
        /// element's end (the closing '&gt;'). Example: a start name spanning offsets 10 to 13
        /// (length 3) with the element ending at offset 30 gives 26 to 29.
        /// </summary>
        private SourceRange GetEndTagRange(HtmlElement htmlElement, SourceRange startTagRange) {
            if(htmlElement == null)
                return SourceRange.Empty;
            int length = startTagRange.End.Offset - startTagRange.Start.Offset;
            SourcePoint endPoint = htmlElement.Range.End;
            int line = endPoint.Line;
            int offset = endPoint.Offset;
            return new SourceRange(line, offset - length - 1, line, offset - 1);
        }
        private SourceRange GetStartTagRange(HtmlElement htmlElement) {
            if(htmlElement == null)
                return SourceRange.Empty;
            return htmlElement.NameRange;
        }
        /// <summary>
        /// Expects a non-null element; ApplyRefactoring checks this. A missing file is logged and
        /// nothing is linked.
        /// </summary>
        private void ChangeTag(HtmlElement htmlElement, SourceRange startTagRange, SourceRange endTagRange) {
            SourceFile file = htmlElement.FileNode;
            if(file == null) {
                Log.SendErrorWithStackTrace("Active SourceFile is null.");
                return;
            }
            IMultiDocumentLinkedIdentifierContainter container = CodeRush.LinkedIdentifiers.NewMultiDocumentContainer();
            AddRanges(file, htmlElement, startTagRange, endTagRange, container);
            // Invalidating the document makes the newly linked ranges show up in the editor.
            CodeRush.LinkedIdentifiers.Invalidate((TextDocument)file.Document);
        }
        /// <summary>
        /// Selects the start tag name if the caret is inside it, and otherwise the end tag name,
        /// passing End before Start to Set.
        /// </summary>
        private void SelectTag(TextViewSelection selection, SourceRange startTagRange, SourceRange endTagRange, SourcePoint caretPos) {
            if(selection == null)
                return;
            if(startTagRange.Contains(caretPos)) {
                selection.Set(startTagRange.End, startTagRange.Start);
                return;
            }
            selection.Set(endTagRange.End, endTagRange.Start);
        }

        /// <summary>
        /// Linking happens before selecting, so the selection lands on a name that is already
        /// linked to its partner.
        /// </summary>
        private void ApplyRefactoring(TextViewSelection selection, HtmlElement htmlElement, SourcePoint caretPos) {
            if(selection == null) {
                Log.SendErrorWithStackTrace("Active TextViewSelection is null.");
                return;
            }
            if(htmlElement == null) {
                Log.SendErrorWithStackTrace("Active HtmlElement is null.");
                return;
            }
            SourceRange startTagRange = GetStartTagRange(htmlElement);
            SourceRange endTagRange = GetEndTagRange(htmlElement, startTagRange);
            ChangeTag(htmlElement, startTagRange, endTagRange);
            SelectTag(selection, startTagRange, endTagRange, caretPos);
        }

        private void rpChangeTag_LanguageSupported(LanguageSupportedEventArgs ea) {
            ea.Handled = AspHelper.IsAspLanguage(ea.LanguageID);
        }
        /// <summary>
        /// When automatic tag renaming already covers the element, the provider stays unavailable
        /// rather than duplicating it.
        /// </summary>
        private void rpChangeTag_CheckAvailability(object sender, DevExpress.Refactor.Core.CheckAvailabilityEventArgs ea) {
            if(AspHelper.AutomaticTagsRenamingIsActive(ea.Element))
                return;
            if(IsCaretAtPairedTag(ea.Element, ea.TextView.Selection, ea.Caret))
                ea.Availability = RefactoringAvailability.SmartTag;
        }
        private void rpChangeTag_Apply(object sender, DevExpress.Refactor.Core.ApplyRefactoringEventArgs ea) {
            HtmlElement htmlElement = GetActiveHtmlElement(ea.Element);
            ApplyRefactoring(ea.TextView.Selection, htmlElement, ea.Caret);
        }
        /// <summary>
        /// Uses the same range calculation as Apply, so the highlighted spans are exactly the ones
        /// that will be linked.
        /// </summary>
        private void rpChangeTag_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
            HtmlElement htmlElement = GetActiveHtmlElement(ea.Element);
            if(htmlElement == null)
                return;
            SourceRange startTagRange = GetStartTagRange(htmlElement);
            SourceRange endTagRange = GetEndTagRange(htmlElement, startTagRange);
            ea.AddBrushStrokeHighlighter(startTagRange, RefactorColors.ChangeCode);
            ea.AddBrushStrokeHighlighter(endTagRange, RefactorColors.ChangeCode);
        }
    }
}
