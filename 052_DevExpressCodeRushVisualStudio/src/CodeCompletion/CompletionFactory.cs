/*
 * Exported through MEF as the CodeRush completion factory. It turns a Visual Studio completion
 * session into a CRCompletionSession and builds a presenter style from the imported styles. The
 * document and language come from the imported services at the moment a session is created, not
 * from the session itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Foundation.CodeCompletion;
using DevExpress.CodeRush.TextEditor;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Text.Utilities;
using ISession = Microsoft.VisualStudio.Language.Intellisense.ICompletionSession;
using ICompletionSession = DevExpress.CodeRush.Foundation.CodeCompletion.ICompletionSession;

namespace DevExpress.CodeRush.VisualStudio.CodeCompletion
{
    [Export(typeof(ICompletionFactory))]
    class CompletionFactory : ICompletionFactory
    {
        [Import]
        internal ITextDocumentServices TextDocumentServices { get; set; }
        [Import]
        internal IActiveContextServices ActiveContextServices { get; set; }
        [ImportMany]
        internal IList<Lazy<CompletionPresenterStyle, IOrderableContentTypeMetadata>> UnOrderedPresenterStyles { get; set; }

        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
        public ICompletionSession CreateSession(ISession session) {
            // The null-conditional reads do not avoid failure. If either service is missing, or
            // there is no active document or language, the CompletionContext constructor throws
            // ArgumentNullException, and no session is created.
            ITextDocument textDocument = TextDocumentServices?.ActiveTextDocument;
            string language = ActiveContextServices?.GetActiveDocumentLanguage();
            CompletionContext context = new CompletionContext(textDocument, language);
            return new CRCompletionSession(session, context);
        }

        public ICompletionPresenterStyle CreatePresenterStyle(ISession session) {
            return new CRCompletionPresenterStyle(session, UnOrderedPresenterStyles as IList);
        }
    }
}
