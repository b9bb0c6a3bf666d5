/*
 * Commits a selected method completion by expanding a CodeRush template that writes the call into
 * the active document. CommitExpansion gets an expansion context anchored at the end of the
 * completion's applicable span and template info whose text comes from the factory's provider. It
 * deletes the typed prefix and expands the template inside one parent undo unit, then has the base
 * class open parameter info. A missing context piece or template info ends the commit before any
 * text changes.
 */
using System;
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Foundation.CodeCompletion;
using DevExpress.CodeRush.Foundation.Templates;
using DevExpress.CodeRush.Intellisense;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.VisualStudio.Utils;
using EnvDTE;
using Microsoft.VisualStudio.Language.Intellisense;
namespace DevExpress.CodeRush.VSIntelliRush {
    internal class CodeRushExpansionService : ExpansionServiceBase, IExpansionService {
        private bool useTextFields;
        private IExpansionFactory expansionFactory;
        private DevExpress.CodeRush.Foundation.CodeCompletion.ICompletionSession session;
        private IActiveContextServices activeContext;
        private ITemplateEngine templateEngine;
        private ILanguageFeatures languageFeatures;
        private Microsoft.VisualStudio.Text.Editor.ITextView textView;
        public CodeRushExpansionService(IExpansionFactory expansionFactory, Microsoft.VisualStudio.Text.Editor.ITextView textView, DevExpress.CodeRush.Foundation.CodeCompletion.ICompletionSession session, bool useTextFields, IIntellisenseSessionStackMapService sessionStackMapService, ITemplateEngine templateEngine, IActiveContextServices activeContext, ILanguageFeatures languageFeatures) 
            : base(sessionStackMapService) {
            if(expansionFactory == null)
                throw new ArgumentNullException("expansionFactory");
            if(session == null)
                throw new ArgumentNullException("session");
            this.expansionFactory = expansionFactory;
            this.textView = textView;
            this.session = session;
            this.useTextFields = useTextFields;
            this.templateEngine = templateEngine;
            this.activeContext = activeContext;
            this.languageFeatures = languageFeatures;
        }
        /// <summary>
        /// leftCharCount is the length of the applicable span, that is, the text already typed. For
        /// example, span 40..43 gives 3. It stays 0 when the document, view or buffer is missing
        /// and null is returned.
        /// </summary>
        IExpansionContext GetExpansionContext(out int leftCharCount) {
            leftCharCount = 0;
            if (activeContext == null)
                return null;
            ITextDocument doc = activeContext.GetActiveTextDocument();
            if (doc == null)
                return null;
            ITextView textView = activeContext.GetActiveTextView();
            if (textView == null)
                return null;
            ITextBuffer textBuffer = activeContext.GetActiveTextBuffer();
            if (textBuffer == null)
                return null;
            Microsoft.CodeAnalysis.Text.TextSpan span = session.SelectedCompletionSet.ApplicableTo.Span;
            leftCharCount = span.End - span.Start;
            // The syntax facts are picked by the active document's language.
            SyntaxNodeFacts syntaxFacts = languageFeatures.GetFeature<SyntaxNodeFacts>(doc.GetLanguage());
            return new DefaultExpansionContext(doc, textView, textBuffer, syntaxFacts, span.End);
        }
        /// <summary>
        /// The template is a fixed '()' entry. The inserted text is the Expansion data the provider
        /// builds from the method, shaped by useTextFields and by the committed character, insert
        /// character and empty-parens options.
        /// </summary>
        TemplateInfo GetTemplateInfo(CommitExpansionArgs args) {
            if(args == null)
                return null;
            IExpansionTextProvider expansionTextFactory = expansionFactory.CreateExpansionTextProvider(useTextFields, args.CommittedCharacter, args.InsertCharacter, args.InsertEmptyParens);
            if(expansionTextFactory == null)
                return null;
            TemplateInfo templateInfo = new TemplateInfo();
            templateInfo.Template = new Template("()");
            templateInfo.TemplateName = "()";
            templateInfo.TemplateData = new TemplateData();
            templateInfo.TemplateData.Expansion = expansionTextFactory.GetExpansionText(args.Method);
            return templateInfo;
        }
        public void CommitExpansion(CommitExpansionArgs args) {
            IParentUndoUnit parentUndoUnit = null;
            int leftCharCount;
            IExpansionContext expansionContext = GetExpansionContext(out leftCharCount);
            if(expansionContext == null)
                return;
            // The document is read again to reach its buffer for undo grouping.
            ITextDocument doc = activeContext.GetActiveTextDocument();
            if(doc == null || doc.TextBuffer == null)
                return;
            try {
                TemplateInfo templateInfo = GetTemplateInfo(args);
                if(templateInfo == null)
                    return;
                // The undo unit opens before the deletion, so the deletion and the insertion undo
                // together. The unit is closed in finally only if one was returned.
                doc.TextBuffer.TryOpenParentUndo("Add method name with parameters", out parentUndoUnit);
                // The typed prefix is removed so the template text replaces it instead of
                // following it.
                if(leftCharCount != 0)
                    expansionContext.DeleteLeft(leftCharCount);
                templateEngine.ExpandTemplate(expansionContext, templateInfo);
            }
            catch(Exception ex) {
                Log.SendException(ex);
            }
            finally {
                if(parentUndoUnit != null)
                    doc.TextBuffer.CloseParentUndo(parentUndoUnit);
            }
            TriggerSignatureHelpSession(textView, args);
        }
    }
}
