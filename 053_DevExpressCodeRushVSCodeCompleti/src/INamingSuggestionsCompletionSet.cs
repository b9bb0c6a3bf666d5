/*
 * Describes a completion set whose completions can be replaced as a whole, exposing the tracked
 * span it applies to, its selection status, its current completion list and a search model.
 */
using System.Collections.Generic;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Text;
using DevExpress.CodeAnalysis.UI.AlternativeSearching;

namespace DevExpress.CodeRush.VSCodeCompletion.NamingSuggestions {
	public interface INamingSuggestionsCompletionSet {
		void SetCompletions(System.Collections.Generic.IEnumerable<Microsoft.VisualStudio.Language.Intellisense.Completion> completions);
		ITrackingSpan ApplicableTo { get; }
		CompletionSelectionStatus SelectionStatus { get; set; }
		IList<Completion> Completions { get; }
		SearchModel SearchModel { get; set; }
	}
}
