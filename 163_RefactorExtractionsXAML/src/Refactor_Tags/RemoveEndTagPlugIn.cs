/*
 * Registers a CodeRush refactoring and an editor action that remove the end tag from an element in
 * an ASP document. Both use GetAvailability, so they are offered under the same conditions. The
 * refactoring deletes the whole element and inserts code regenerated by TagHelper in its place.
 * The action deletes only the ranges TagHelper derives from the element's block end, as one file
 * change set.
 */
namespace Refactor_Tags
{
    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.PlugInCore;
    using DevExpress.CodeRush.StructuralParser;
    using DevExpress.Refactor.Core;
    using DevExpress.Refactor.Core.ASP;
    using Menus = DevExpress.CodeRush.Menus;
    using Replacement = DevExpress.CodeRush.Core.Replacement;
    using UI = DevExpress.Refactor.Core.UI;

    public class RemoveEndTagPlugIn : StandardPlugIn
    {
        private RefactoringProvider rpRemoveTag;
        private Action actRemoveEndTag;
        private System.ComponentModel.IContainer components;

        public RemoveEndTagPlugIn()
        {
            InitializeComponent();
            // Must run after InitializeComponent, because rpRemoveTag and actRemoveEndTag stay
            // null until it creates them; it replaces the designer's literal strings with UI
            // texts.
            LoadUserInterfaceText();
        }

        public void LoadUserInterfaceText()
        {
            rpRemoveTag.DisplayName = UI.RemoveEndTag.Name;
            rpRemoveTag.Description = UI.RemoveEndTag.Description;
            rpRemoveTag.ActionHintText = UI.RemoveEndTag.Name;
            actRemoveEndTag.Description = UI.RemoveEndTag.Description;
        }

        #region InitializePlugIn
        #region InitializePlugIn Design
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }
        #endregion

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }
        #endregion

        #region InitializeComponent
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            rpRemoveTag = new DevExpress.Refactor.Core.RefactoringProvider(components);
            actRemoveEndTag = new DevExpress.CodeRush.Core.Action(components);
            ((System.ComponentModel.ISupportInitialize)(Images16x16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(rpRemoveTag)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(actRemoveEndTag)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpRemoveTag
            // 
            this.rpRemoveTag.ActionHintText = "$Remove End Tag";
            this.rpRemoveTag.AutoActivate = true;
            this.rpRemoveTag.AutoUndo = true;
            this.rpRemoveTag.Description = "Removes the end tag.";

            this.rpRemoveTag.ProviderName = "Remove End Tag";
            this.rpRemoveTag.Register = true;
            this.rpRemoveTag.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpRemoveTag_CheckAvailability);
            this.rpRemoveTag.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpRemoveTag_LanguageSupported);
            this.rpRemoveTag.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpRemoveTag_Apply);
            this.rpRemoveTag.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpRemoveTag_PreparePreview);
            // 
            // actRemoveEndTag
            // 
            this.actRemoveEndTag.ActionName = "RemoveEndTag";
            this.actRemoveEndTag.ButtonText = "RemoveEndTag";
            this.actRemoveEndTag.CommonMenu = ((Menus.VsCommonBar)(0));
            this.actRemoveEndTag.Description = "Removes the end tag.";
            this.actRemoveEndTag.ImageBackColor = System.Drawing.Color.Empty;
            this.actRemoveEndTag.ToolbarItem.ButtonIsPressed = false;
            this.actRemoveEndTag.ToolbarItem.Caption = null;
            this.actRemoveEndTag.ToolbarItem.Image = null;
            this.actRemoveEndTag.ToolbarItem.ToolbarName = null;
            this.actRemoveEndTag.CheckAvailability += new DevExpress.CodeRush.Core.CheckActionAvailabilityEventHandler(this.actRemoveEndTag_CheckAvailability);
            this.actRemoveEndTag.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actRemoveEndTag_Execute);

            ((System.ComponentModel.ISupportInitialize)(Images16x16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(rpRemoveTag)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(actRemoveEndTag)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Every check must pass to return Available, and any failed check yields None: both
        /// arguments are present, the element resolves to an HtmlElement, it is not an @ directive
        /// or Razor embedding, it has a close tag and no child nodes, and no text is selected.
        /// </summary>
        private RefactoringAvailability GetAvailability(LanguageElement active, TextView textView)
        {
            if (active == null || textView == null)
                return RefactoringAvailability.None;
            HtmlElement html = TagHelper.GetHtmlElement(active);
            if (html == null)
                return RefactoringAvailability.None;
            //No support for @ directives.
            if (html is AspDirective)
                return RefactoringAvailability.None;
            AspCodeEmbedding embedding = html as AspCodeEmbedding;
            if (embedding != null && embedding.IsRazorEmbedding)
                return RefactoringAvailability.None;
            if (!html.HasCloseTag)
                return RefactoringAvailability.None;
            // Elements with any child nodes are rejected, so only empty elements qualify.
            if (html.NodeCount > 0)
                return RefactoringAvailability.None;
            // Any selection, even inside a qualifying element, disables the refactoring.
            if (textView.Selection.Exists)
                return RefactoringAvailability.None;
            return RefactoringAvailability.Available;
        }
        #endregion

        #region Refactoring
        private void rpRemoveTag_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            ea.Handled = AspHelper.IsAspLanguage(ea.LanguageID);
        }

        private void rpRemoveTag_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            ea.Availability = GetAvailability(ea.Element, ea.TextView);
        }

        private void rpRemoveTag_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            // Returns without changing text when the element is not an HTML element.
            HtmlElement html = TagHelper.GetHtmlElement(ea.Element);
            if (html == null)
                return;
            string element = TagHelper.GetNewElementCode(html, false);
            // The caret text command is appended so the inserted expansion places the caret after
            // the new code.
            element += DevExpress.ZenmeRix.Constants.TextCommands.Caret;
            // The range is cloned before the deletion so the insert still uses the element's
            // original start position.
            SourceRange range = html.Range.Clone();
            ea.TextDocument.DeleteText(range);
            CodeRush.TextExpansions.Insert(ea.TextDocument, range.Start, element, false, true);
        }

        private void rpRemoveTag_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            HtmlElement html = TagHelper.GetHtmlElement(ea.Element);
            if (html == null)
                return;
            // Spans from the end of the inner content to the end of the element, which is the end
            // tag; for <b></b> this covers "</b>".
            SourceRange removeRange = new SourceRange(html.InnerRange.End, html.Range.End);
            ea.AddStrikethrough(removeRange);
        }
        #endregion

        #region Action
        private void actRemoveEndTag_CheckAvailability(CheckActionAvailabilityEventArgs ea)
        {
            // Set to false first, so every early return leaves the action unavailable.
            ea.Available = false;
            TextDocument activeDoc = CodeRush.Documents == null ? null : CodeRush.Documents.ActiveTextDocument;
            if (activeDoc == null)
                return;
            // May be null; GetAvailability then returns None.
            TextView textView = CodeRush.TextViews == null ? null : CodeRush.TextViews.Active;
            if (!AspHelper.IsAspLanguage(CodeRush.Language.Active))
                return;
            // Reparses first, so CodeRush.Source.Active reflects the current text before the
            // check.
            activeDoc.ParseIfTextChanged();
            ea.Available = GetAvailability(CodeRush.Source.Active, textView) == RefactoringAvailability.Available;
        }

        private void actRemoveEndTag_Execute(ExecuteEventArgs ea)
        {
            HtmlElement html = TagHelper.GetHtmlElement(CodeRush.Source.Active);
            if (html == null)
                return;
            TextDocument activeDoc = CodeRush.Documents == null ? null : CodeRush.Documents.ActiveTextDocument;
            if (activeDoc == null)
                return;

            Replacement.FileChangeCollection changes = new Replacement.FileChangeCollection();
            // Only the element's block end is passed; each range TagHelper returns for it is
            // replaced with an empty string.
            foreach (SourceRange range in TagHelper.GetRangesToRemove(activeDoc, new SourceRange[] { html.BlockEnd }))
                changes.Add(new Replacement.FileChange(activeDoc.FullName, range, ""));
            // All deletions are applied together under the provider's display name.
            CodeRush.File.ApplyChanges(changes, rpRemoveTag.DisplayName, true);
        }
        #endregion
    }
}
