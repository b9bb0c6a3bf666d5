/*
 * Immutable holder that pairs the active text document with its language name. CRCompletion reads
 * the language from it to choose how each entry is classified. Both values must be non-null at
 * construction.
 */
using System;
using DevExpress.CodeRush.TextEditor;

namespace DevExpress.CodeRush.VisualStudio.CodeCompletion
{
    class CompletionContext : ICompletionContext
    {
        public CompletionContext(ITextDocument textDocument, string language)
        {
            if (textDocument == null) throw new ArgumentNullException(nameof(textDocument));
            if (language == null) throw new ArgumentNullException(nameof(language));
            TextDocument = textDocument;
            Language = language;
        }
        public string Language {get;}

        public ITextDocument TextDocument {get;}
    }
}
