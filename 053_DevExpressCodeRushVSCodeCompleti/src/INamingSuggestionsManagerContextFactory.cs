/*
 * Builds a manager context from a completion session and decides whether naming suggestions apply
 * to that session.
 */
using Microsoft.VisualStudio.Language.Intellisense;

namespace DevExpress.CodeRush.VSCodeCompletion.NamingSuggestions {
	public interface INamingSuggestionsManagerContextFactory {
		NamingSuggestionsManagerContext CreateContext(ICompletionSession session);
		bool ShouldBeAvailable(ICompletionSession session);
	}
}
