/*
 * Declares how a completion session's presenter width is guessed from a completion set and later
 * restored.
 */
using Microsoft.VisualStudio.Language.Intellisense;

namespace DevExpress.CodeRush.VSCodeCompletion.NamingSuggestions {
	public interface ISessionSizeHandler {
		void RestorePresenterWidthIfNeeded(ICompletionSession session);
		void GuessSessionWidth(INamingSuggestionsCompletionSet completionSet, ICompletionSession session);
	}
}
