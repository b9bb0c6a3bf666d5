/*
 * Supplies the language name and text document of a completion request.
 */
using DevExpress.CodeRush.TextEditor;

namespace DevExpress.CodeRush.VisualStudio.CodeCompletion
{
    public interface ICompletionContext
    {
        string Language { get; }
        ITextDocument TextDocument { get; }
    }
}
