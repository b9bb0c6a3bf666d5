/*
 * Offers an "add end tag" refactoring on ASP markup: when the element at the caret has no close
 * tag, its text is replaced with regenerated code that includes one. The constructor builds the
 * provider and wires its four event handlers in InitializeComponent, then replaces the designer
 * texts with strings from DevExpress.Refactor.Core.UI.AddEndTag. The editor asks LanguageSupported
 * and CheckAvailability whether to offer it, then calls PreparePreview to draw the preview and
 * Apply to make the edit. Those last three each resolve the element again from the event's element
 * through TagHelper.GetHtmlElement.
 */
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Core.ASP;

namespace Refactor_Tags
{
    /// <summary>
    /// Summary description for AddEndTagPlugIn.
    /// </summary>
    public class AddEndTagPlugIn : DevExpress.CodeRush.PlugInCore.StandardPlugIn
    {
        private RefactoringProvider rpAddEndTag;
        private IContainer components;

        public AddEndTagPlugIn()
        {
            // Required for designer support
            InitializeComponent();
            // Must run after InitializeComponent, because rpAddEndTag is only created there and
            // would still be null before it.
            LoadUserInterfaceText();
        }

        public void LoadUserInterfaceText()
        {
            // These three assignments overwrite the placeholder texts that InitializeComponent set
            // on the provider.
            this.rpAddEndTag.DisplayName = DevExpress.Refactor.Core.UI.AddEndTag.Name;
            this.rpAddEndTag.Description = DevExpress.Refactor.Core.UI.AddEndTag.Description;
            this.rpAddEndTag.ActionHintText = DevExpress.Refactor.Core.UI.AddEndTag.Name;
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
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.rpAddEndTag = new RefactoringProvider(this.components);
            ((ISupportInitialize)(this.rpAddEndTag)).BeginInit();
            ((ISupportInitialize)(this)).BeginInit();

            this.rpAddEndTag.ActionHintText = "$Add End Tag";
            this.rpAddEndTag.AutoActivate = true;
            this.rpAddEndTag.AutoUndo = true;
            this.rpAddEndTag.Description = "$Adds end tag.";
            this.rpAddEndTag.ProviderName = "Add End Tag";
            this.rpAddEndTag.Register = true;
            rpAddEndTag.CheckAvailability += new CheckAvailabilityEventHandler(rpAddEndTag_CheckAvailability);
            rpAddEndTag.PreparePreview += new PrepareRefactoringPreviewEventHandler(rpAddEndTag_PreparePreview);
            rpAddEndTag.LanguageSupported += new LanguageSupportedEventHandler(rpAddEndTag_LanguageSupported);
            rpAddEndTag.Apply += new ApplyRefactoringEventHandler(rpAddEndTag_Apply);

            ((ISupportInitialize)(this.rpAddEndTag)).EndInit();
            ((ISupportInitialize)(this)).EndInit();
        }
        #endregion

        private void rpAddEndTag_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            // The provider is offered only in languages that AspHelper treats as ASP.
            ea.Handled = AspHelper.IsAspLanguage(ea.LanguageID);
        }

        private void rpAddEndTag_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            DevExpress.CodeRush.StructuralParser.HtmlElement activeHtmlElement = TagHelper.GetHtmlElement(ea.Element);
            if (activeHtmlElement == null)
                return;

            // Directives and code embeddings pass the HtmlElement test but are excluded here.
            if (activeHtmlElement is DevExpress.CodeRush.StructuralParser.AspDirective ||
                     activeHtmlElement is DevExpress.CodeRush.StructuralParser.AspCodeEmbedding)
                return;

            if (activeHtmlElement.HasCloseTag)
                return;

            // Each early return leaves Availability untouched, so only an element that passes all
            // four checks, with no selection active, is marked Available.
            if (ea.TextView.Selection.Exists)
                return;

            ea.Availability = RefactoringAvailability.Available;
        }

        private void rpAddEndTag_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            DevExpress.CodeRush.StructuralParser.HtmlElement activeHtmlElement = TagHelper.GetHtmlElement(ea.Element);
            if (activeHtmlElement == null)
                return;

            string insertingText = TagHelper.GetNewElementCode(activeHtmlElement, true);
            // The range is copied so that both the delete and the insert use the position captured
            // before the document text changes.
            DevExpress.CodeRush.StructuralParser.SourceRange elementRange = activeHtmlElement.Range.Clone();

            TextDocument td = ea.TextDocument;
            
            // The order matters: the copied range is not updated by edits, so inserting first at
            // its start would make the delete remove the newly inserted text.
            td.DeleteText(elementRange);
            CodeRush.TextExpansions.Insert(td, elementRange.Start, insertingText, false, true);
        }

        private void rpAddEndTag_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            DevExpress.CodeRush.StructuralParser.HtmlElement activeHtmlElement = TagHelper.GetHtmlElement(ea.Element);
            if (activeHtmlElement == null)
                return;

            DevExpress.CodeRush.StructuralParser.SourceRange elementRange = activeHtmlElement.Range.Clone();
            ea.AddStrikethrough(elementRange);

            string insertingText = TagHelper.GetNewElementCode(activeHtmlElement, true);
            // The preview mirrors Apply: it strikes out the old element range and shows the same
            // generated code at the range's top, with tags removed from the displayed copy only.
            CodeRush.StrUtil.RemoveTagsForPreview(ref insertingText);
            ea.AddCodePreview(elementRange.Top, insertingText);
        }        
    }
}
