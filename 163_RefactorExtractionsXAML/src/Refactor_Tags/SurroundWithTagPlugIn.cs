/*
 * Provides a "surround with tag" code provider for markup: when the caret or selection is on an
 * element or on text, it inserts an opening tag before the selection or element and a matching
 * closing tag after it. CheckAvailability runs IsAvailable and, for XAML, offers container tag
 * names as submenu items. PreparePreview draws the two tags and strikes through the attributes
 * that will move. Apply builds the edits in GetChanges, applies them as one compound action, then
 * either links the new tag names for joint editing or creates a text field. Options are loaded
 * once on first use and shared by every handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DevExpress.CodeRush.Core;
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.Refactor.Core.ASP;
using DevExpress.ZenmeRix.Constants;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.ZenmeRix.TextBuffers;
using Constants = DevExpress.ZenmeRix.Constants.TextCommands;

namespace Refactor_Tags
{
    public class SurroundWithTagPlugIn : StandardPlugIn
    {
        /// <summary>
        /// Prefix put before the tag name for the closing tag, so an element named "/Grid" renders
        /// as the closing counterpart of "Grid".
        /// </summary>
        const string STR_CloseTagBegin = "/";

        /// <summary>
        /// The registered provider whose events drive this plug-in; its DisplayName also names the
        /// compound action in Apply.
        /// </summary>
        private DevExpress.CodeRush.Core.CodeProvider rpSurroundWithTag;
        private System.ComponentModel.IContainer components;

        public SurroundWithTagPlugIn()
        {
            // Must run first, because LoadUserInterfaceText writes to rpSurroundWithTag, which is
            // only created here.
            InitializeComponent();

            LoadUserInterfaceText();
        }

        public void LoadUserInterfaceText()
        {
            // Replaces the placeholder texts assigned in InitializeComponent.
            rpSurroundWithTag.DisplayName = UI.SurroundWithTag.Name;
            rpSurroundWithTag.Description = UI.SurroundWithTag.Description;
            rpSurroundWithTag.ActionHintText = UI.SurroundWithTag.Name;
        }

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for DesignTime support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            rpSurroundWithTag = new DevExpress.CodeRush.Core.CodeProvider(components);
            ((System.ComponentModel.ISupportInitialize)(this.rpSurroundWithTag)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpSurroundWithTag
            // 
            this.rpSurroundWithTag.ActionHintText = "$Surround with Tag";
            this.rpSurroundWithTag.AutoActivate = true;
            this.rpSurroundWithTag.AutoUndo = false;
            this.rpSurroundWithTag.Description = "$";
            this.rpSurroundWithTag.ProviderName = "Surround with Tag";
            this.rpSurroundWithTag.Register = true;
            this.rpSurroundWithTag.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpSurroundWithTag_CheckAvailability);
            this.rpSurroundWithTag.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpSurroundWithTag_PreparePreview);
            this.rpSurroundWithTag.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpSurroundWithTag_LanguageSupported);
            this.rpSurroundWithTag.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpSurroundWithTag_Apply);
            ((System.ComponentModel.ISupportInitialize)(this.rpSurroundWithTag)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion

        private RefactorTagOptions options;
        /// <summary>
        /// Created and loaded on first access, then reused, so every handler reads the same
        /// settings instance.
        /// </summary>
        private RefactorTagOptions Options
        {
            get
            {
                if (options == null)
                {
                    options = new RefactorTagOptions();
                    options.Load();
                }
                return options;
            }
        }

        /// <summary>
        /// Renders an element with only a start tag (neither closed nor self-closing), named by
        /// GetTagName and carrying copies of the given attributes' names and values. The trailing
        /// line terminator is stripped so the insertion adds no line break. A null or empty
        /// attribute list gives a bare tag.
        /// </summary>
        private string GetTagCode(TagType tagType, string subMenu, bool isPreview, bool useLinks, IEnumerable<HtmlAttribute> attributesToMove)
        {
            HtmlElement element = new HtmlElement();
            element.Name = GetTagName(tagType, subMenu, isPreview, useLinks);
            element.HasCloseTag = false;
            element.IsEmptyTag = false;
            if (attributesToMove != null && attributesToMove.Any())
            {
                foreach (HtmlAttribute attribute in attributesToMove)
                {
                    element.AddAttribute(attribute.Name, attribute.Value);
                }
            }
            string result = CodeRush.Language.GenerateElement(element);
            return CodeRush.StrUtil.RemoveLastLineTerminator(result);
        }

        /// <summary>
        /// The submenu caption wins over Options.DefaultTagName. For a real edit the name is
        /// wrapped with the MultiLink text command; previews use the plain name. Example: subMenu
        /// "Grid", TagType.End, preview gives "/Grid". Any other TagType returns the default name
        /// and ignores subMenu.
        /// </summary>
        string GetTagName(TagType tagType, string subMenu, bool isPreview, bool useLinks)
        {
            string tagName = String.IsNullOrEmpty(subMenu) ? Options.DefaultTagName : subMenu;
            switch (tagType)
            {
                case TagType.Start:
                    return isPreview ? tagName : Constants.MultiLink(tagName);
                case TagType.End:
                    return isPreview ? STR_CloseTagBegin + tagName : STR_CloseTagBegin + Constants.MultiLink(tagName);
                default:
                    return Options.DefaultTagName;
            }
        }

        /// <summary>
        /// A selection is valid in two cases. It may lie inside the inner range of the element at
        /// its start, which is text between tags. It may also cover that whole element while
        /// staying inside the parent element's inner range. Anything else is rejected, including an
        /// element whose parent is not an HtmlElement.
        /// </summary>
        bool IsValidSelection(SourceRange selection)
        {
            HtmlElement element = CodeRush.Source.GetNodeAt(selection.Start) as HtmlElement;
            if (element == null) return false;
            if (element.InnerRange.Contains(selection)) return true; // select text between elements
            if (!selection.Contains(element.Range)) return false;
            HtmlElement parent = element.Parent as HtmlElement;
            if (parent == null) return false;
            if (parent.InnerRange.Contains(selection)) return true; // select element with wrapping innerTags
            return false;
        }

        /// <summary>
        /// An existing selection takes precedence over the element's bounds; with neither,
        /// SourcePoint.Empty is returned.
        /// </summary>
        SourcePoint GetStartPoint(HtmlElement element, TextViewSelection selection)
        {
            if (selection.Exists) return selection.LogicalRange.Start;
            return element == null ? SourcePoint.Empty : element.Range.LogicalRange.Start;
        }

        SourcePoint GetEndPoint(HtmlElement element, TextViewSelection selection)
        {
            if (selection.Exists) return selection.LogicalRange.End;
            return element == null ? SourcePoint.Empty : element.Range.LogicalRange.End;
        }

        /// <summary>
        /// True only when a selection exists and its start falls in an HtmlText node.
        /// </summary>
        bool CheckHtmlTextSelection(TextView view)
        {
            if (!view.Selection.Exists) return false;
            bool isText = CodeRush.Source.GetNodeAt(view.Selection.Range.Start) is HtmlText;
            return isText;
        }

        bool CheckTextSelectionIsNotEmpty(TextView view)
        {
            if (!view.Selection.Exists) return false;
            return !String.IsNullOrEmpty(view.Selection.Text);
        }

        /// <summary>
        /// Never returns null, so callers can enumerate the result directly. Attributes move only
        /// when an element exists, the language is XAML, MoveAttachedProperties is on and the
        /// element resolves to an HtmlElement. Otherwise the result is an empty array.
        /// </summary>
        IEnumerable<HtmlAttribute> GetAttributesToMove(RefactoringEventArgs ea)
        {
            LanguageElement element = ea.Element;
            if (element == null) return new HtmlAttribute[0];
            if (ea.ActiveLanguage != "XAML") return new HtmlAttribute[0];
            if (!Options.MoveAttachedProperties) return new HtmlAttribute[0];
            HtmlElement htmlElement = TagHelper.GetHtmlElement(element);
            if (htmlElement == null) return new HtmlAttribute[0];
            return TagHelper.GetAttributesToMove(htmlElement, Options);
        }

        /// <summary>
        /// Positions for all edits are taken from the document as it is before any edit.
        /// </summary>
        FileChangeCollection GetChanges(ApplyRefactoringEventArgs ea)
        {
            TextDocument document = ea.TextDocument;
            string fileName = document.FullName;
            HtmlElement htmlElement = TagHelper.GetHtmlElement(ea.Element);
            IEnumerable<HtmlAttribute> attributesToMove = GetAttributesToMove(ea);

            // create refactoring changes
            FileChangeCollection result = new FileChangeCollection();
            // With no submenu item chosen, subMenu stays null and GetTagName falls back to the
            // default tag name.
            string subMenu = ea.SelectedSubMenuItem != null ? ea.SelectedSubMenuItem.Caption : null;
            string tagCode = GetTagCode(TagType.Start, subMenu, false, true, attributesToMove);
            SourcePoint newStartPosition = GetStartPoint(htmlElement, ea.TextView.Selection);
            // The opening tag goes at the selection start, or at the element start when nothing is
            // selected.
            result.Add(new FileChange(fileName, newStartPosition, tagCode));

            // Closing tags never carry attributes, so null is passed.
            string tagCodeClose = GetTagCode(TagType.End, subMenu, false, true, null);
            SourcePoint newEndPosition = GetEndPoint(htmlElement, ea.TextView.Selection);

            result.Add(new FileChange(fileName, newEndPosition, tagCodeClose));

            // Each moved attribute is deleted together with the whitespace before it, so no gap is
            // left in the original tag.
            var ranges = GetRangesToRemove(document, attributesToMove.Select(x => x.Range));
            foreach (SourceRange range in ranges)
            {
                result.Add(new FileChange(fileName, range, String.Empty));
            }
            return result;
        }

        /// <summary>
        /// Returns the input ranges sorted, then one extra range per input covering the whitespace
        /// directly before it. Example: in `&lt;Grid  Grid.Row="1"&gt;` the walk steps back over
        /// both spaces, stops at "d", and adds a range for the two spaces. The test trims the whole
        /// text between the walk point and the range start, so it stops at the first non-whitespace
        /// character.
        /// </summary>
        IEnumerable<SourceRange> GetRangesToRemove(TextDocument document, IEnumerable<SourceRange> ranges)
        {
            List<SourceRange> sortedRanges = new List<SourceRange>(ranges);
            sortedRanges.Sort(new SourceRangeComparer());
            List<SourceRange> additionalRanges = new List<SourceRange>();
            for (int i = 0, range = sortedRanges.Count; i < range; i++)
            {
                SourcePoint start = sortedRanges[i].Start;
                SourcePoint last = start;
                string text = String.Empty;
                do
                {
                    SourceRange searchRange = new SourceRange(start.OffsetPoint(0, -1), last);
                    if (searchRange.Start.Offset < 0)
                    {
                        int line = start.Line - 1;
                        if (line <= 0) break;
                        int offset = document.GetLastCharacterOffset(line);
                        searchRange = new SourceRange(line, offset, last.Line, last.Offset);
                    }
                    text = document.GetText(searchRange);
                    text = text.Trim();
                    if (!String.IsNullOrEmpty(text)) break;
                    start = searchRange.Start;
                } while (String.IsNullOrEmpty(text));
                // Only a non-empty whitespace run yields an additional range.
                if (last != start)
                {
                    additionalRanges.Add(new SourceRange(start, last));
                }
            }
            if (additionalRanges.Any())
            {
                sortedRanges.AddRange(additionalRanges);
            }
            return sortedRanges;
        }

        ITextBuffer GetTextBuffer(string fileName)
        {
            // Reuses an already open buffer for the file and opens one only when none exists.
            ITextBuffer buffer = CodeRush.TextBuffers[fileName];
            if (buffer == null) buffer = CodeRush.TextBuffers.Open(fileName);
            return buffer;
        }

        /// <summary>
        /// Each range returned by ApplyChanges becomes a multi-link within the container group
        /// opened in Apply, tying the opening and closing tag names together. Only the first range
        /// found across all files is selected.
        /// </summary>
        void SetupLinkedIdentifiers(TextDocument doc, FileSourceRangeCollection ranges)
        {
            if (ranges == null) return;
            bool selected = false;
            foreach (FileSourceRange file in ranges)
            {
                string fileName = file.File.Name;
                ITextBuffer buffer = GetTextBuffer(fileName);
                if (buffer == null) continue;
                SourceRange[] rngs = file.Data as SourceRange[];
                if (rngs == null || rngs.Length == 0) continue;
                foreach (SourceRange range in rngs)
                {
                    string text = buffer.GetText(range);
                    CodeRush.LinkedIdentifiers.AddMultiLink(buffer, range, text);
                    if (!selected)
                    {
                        selected = true;
                        doc.SelectText(range.End, range.Start);
                    }
                }
            }
        }

        /// <summary>
        /// Creates a text field on only the first range of the first file that has ranges, selects
        /// it, and returns.
        /// </summary>
        void SetupField(TextDocument document, FileSourceRangeCollection ranges)
        {
            if (ranges == null) return;
            foreach (FileSourceRange file in ranges)
            {
                string fileName = file.File.Name;
                ITextBuffer buffer = GetTextBuffer(fileName);
                if (buffer == null) continue;
                SourceRange[] sourceRanges = file.Data as SourceRange[];
                if (sourceRanges == null || sourceRanges.Length == 0) continue;
                SourceRange sourceRange = sourceRanges[0];
                CodeRush.TextFields.CreateNewTextField(document, sourceRange.Start, sourceRange.End, false, String.Empty);
                document.SelectText(sourceRange.End, sourceRange.Start);
                return;
            }
        }

        /// <summary>
        /// Checks run in order. A selection starting in plain text is always allowed. Without an
        /// element, only a non-empty selection is allowed. ASP directives are excluded, and an
        /// existing selection must pass IsValidSelection. Finally the body, head and html elements
        /// are refused by exact name comparison.
        /// </summary>
        bool IsAvailable(CheckAvailabilityEventArgs ea)
        {
            if (CheckHtmlTextSelection(ea.TextView)) return true;
            HtmlElement element = TagHelper.GetHtmlElement(ea.Element);
            if (element == null)
            {
                if (CheckTextSelectionIsNotEmpty(ea.TextView)) return true;
                return false;
            }
            if (element is AspDirective) return false;
            if (ea.TextView.Selection.Exists && !IsValidSelection(ea.TextView.Selection.Range)) return false;
            string elementName = element.Name;
            if (elementName == "body" || elementName == "head" || elementName == "html") return false;
            return true;
        }

        /// <summary>
        /// Sets the sub menu items.
        /// </summary>
        /// <param name="ea">The CheckAvailabilityEventArgs instance containing the event data.</param>
        private void SetSubMenuItems(CheckAvailabilityEventArgs ea)
        {
            // Submenus appear only for XAML with ShowSubmenuItems on and a non-empty container
            // list.
            if (ea.ActiveLanguage != "XAML") return;
            if (!Options.ShowSubmenuItems) return;
            if (Options.XAMLContainers == null || !Options.XAMLContainers.Any()) return;

            // The default tag name comes first and the configured containers follow. No duplicates
            // are removed, so a default name that also appears in the list is offered twice.
            IEnumerable<String> containers = (new String[] { Options.DefaultTagName }).Concat(Options.XAMLContainers);

            // Turning sorting off keeps the default tag at the top of the submenu.
            rpSurroundWithTag.SortSubMenuItems = false;
            foreach (string tagName in containers)
            {
                ea.AddSubMenuItem(new SubMenuItem(tagName, tagName));
            }
        }

        private void rpSurroundWithTag_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            // Handled is set only for languages that AspHelper.IsAspLanguage accepts.
            ea.Handled = AspHelper.IsAspLanguage(ea.LanguageID);
        }

        private void rpSurroundWithTag_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            ea.Available = IsAvailable(ea);
            // Submenu items are added only when the provider is available.
            if (ea.Available) SetSubMenuItems(ea);
        }

        private void rpSurroundWithTag_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            TextDocument document = ea.TextDocument;
            // Without an element or document the refactoring silently does nothing.
            if (ea.Element == null || document == null) return;
            FileChangeCollection changes = GetChanges(ea);

            // When automatic tag renaming is active for the element, linked identifiers are not
            // set up and a text field is used instead.
            bool useLinks = !AspHelper.AutomaticTagsRenamingIsActive(ea.Element);
            // Groups every edit into one undoable action named after the provider.
            ICompoundAction action = CodeRush.TextBuffers.NewMultiFileCompoundAction(rpSurroundWithTag.DisplayName, true);
            IMultiLidContainerGroup containersGroup = null;
            // The group is opened before ApplyChanges so the links added in SetupLinkedIdentifiers
            // belong to it. The finally block closes it before the action, even if applying
            // throws.
            if (useLinks) containersGroup = CodeRush.LinkedIdentifiers.OpenMultiLidContainerGroup();
            try
            {
                FileSourceRangeCollection ranges = CodeRush.File.ApplyChanges(changes, true, true);
                if (useLinks)
                    SetupLinkedIdentifiers(document, ranges);
                else
                    SetupField(document, ranges);
            }
            finally
            {
                if (containersGroup != null) containersGroup.Close();
                action.Close();
            }
        }

        private void rpSurroundWithTag_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            // The preview is skipped when the ShowPreview option is off.
            if (!Options.ShowPreview) return;
            HtmlElement element = TagHelper.GetHtmlElement(ea.Element);
            TextViewSelection selection = ea.TextView.Selection;
            SourcePoint newStartPosition = GetStartPoint(element, selection);
            SourcePoint newEndPosition = GetEndPoint(element, selection);
            bool useLink = !AspHelper.AutomaticTagsRenamingIsActive(ea.Element);
            IEnumerable<HtmlAttribute> attributesToMove = GetAttributesToMove(ea);

            String subMenu = ea.SelectedSubMenuItem != null ? ea.SelectedSubMenuItem.Caption : null;
            // Preview names are plain, without the MultiLink command.
            string tagCode = GetTagCode(TagType.Start, subMenu, true, useLink, attributesToMove);
            string tagCodeClose = GetTagCode(TagType.End, subMenu, true, useLink, null);
            ea.AddCodePreview(newStartPosition, tagCode);
            ea.AddCodePreview(newEndPosition, tagCodeClose);
            // Moved attributes are only struck through here; the whitespace removed by GetChanges
            // is not shown.
            foreach (HtmlAttribute attribute in attributesToMove) ea.AddStrikethrough(attribute.Range);
        }
    }
}
