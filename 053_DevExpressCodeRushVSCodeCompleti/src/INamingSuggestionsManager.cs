/*
 * Declares one call that adjusts a naming-suggestions completion set using a manager context.
 */
using Microsoft.VisualStudio.Language.Intellisense;

namespace DevExpress.CodeRush.VSCodeCompletion.NamingSuggestions {
	public interface INamingSuggestionsManager {
		void AdjustCompletionSet(NamingSuggestionsManagerContext context, INamingSuggestionsCompletionSet completionSet);
	}
}
