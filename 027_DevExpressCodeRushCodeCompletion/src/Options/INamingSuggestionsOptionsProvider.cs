/*
 * Per-language switches for naming suggestions overall and for solution-wide usage statistics.
 */
using DevExpress.CodeRush.CodeCompletion.NamingSuggestions.Options;

namespace DevExpress.CodeRush.CodeCompletion.NamingSuggestions.Options {
	public interface INamingSuggestionsOptionsProvider {
		bool IsEnabled(string language);
		bool IsEnabledSolutionUsagesStats(string language);
	}
}
