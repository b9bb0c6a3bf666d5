/*
 * Completion set that holds naming suggestions under a fixed name. SetCompletions replaces its
 * contents wholesale, and the presenter's own best-match selection is kept out.
 */
using DevExpress.CodeAnalysis.UI.AlternativeSearching;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Text;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DevExpress.CodeRush.VSCodeCompletion.NamingSuggestions {
	public class NamingSuggestionsCompletionSet : CompletionSet, INamingSuggestionsCompletionSet {
		const string STR_CompletionSetName = "CRRNamingSuggestions";
		public NamingSuggestionsCompletionSet(ITrackingSpan applicableTo) : base(STR_CompletionSetName, STR_CompletionSetName, applicableTo, null, null) { }
		public SearchModel SearchModel { get; set; }
		public void SetCompletions(IEnumerable<Completion> completions) {
			try {
				// Bulk mode makes the clear and the refill a single change for listeners. The
				// finally block ends bulk mode even when enumerating the completions throws.
				WritableCompletions.BeginBulkOperation();
				Collection<Completion> workingCompletions = WritableCompletions;
				workingCompletions.Clear();
				WritableCompletions.AddRange(completions);
			}
			finally {
				WritableCompletions.EndBulkOperation();
			}
		}
		/// <summary>
		/// Left empty so that default matching does not replace the selection chosen by
		/// NamingSuggestionsManager.
		/// </summary>
		public override void SelectBestMatch() { }
		CompletionSelectionStatus INamingSuggestionsCompletionSet.SelectionStatus {
			get {
				return base.SelectionStatus;
			}
			set {
				base.SelectionStatus = value;
			}
		}
	}
}
