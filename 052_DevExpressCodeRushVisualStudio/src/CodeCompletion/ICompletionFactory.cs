/*
 * Wraps a Visual Studio IntelliSense completion session in CodeRush's own session and
 * presenter-style objects.
 */
using DevExpress.CodeRush.Foundation.CodeCompletion;
using Microsoft.VisualStudio.Language.Intellisense;

namespace DevExpress.CodeRush.VisualStudio.CodeCompletion
{
    public interface ICompletionFactory
    {
        DevExpress.CodeRush.Foundation.CodeCompletion.ICompletionSession CreateSession(Microsoft.VisualStudio.Language.Intellisense.ICompletionSession session);
        /// <summary>
        /// Builds the presenter style from the same Visual Studio session that CreateSession
        /// accepts.
        /// </summary>
        DevExpress.CodeRush.Foundation.CodeCompletion.ICompletionPresenterStyle CreatePresenterStyle(Microsoft.VisualStudio.Language.Intellisense.ICompletionSession session);
    }
}
