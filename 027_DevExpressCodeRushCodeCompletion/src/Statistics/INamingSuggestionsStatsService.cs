/*
 * A collector turns a syntax node into name usage stats; the service builds a search model per
 * type context, queries it by language and prefix, collects projects asynchronously and clears
 * everything.
 */
#define USENEWCORE
using Microsoft.CodeAnalysis;
using System.Threading.Tasks;
using DevExpress.CodeRush.CodeCompletion.NamingSuggestions.Statistics;
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.UI.AlternativeSearching;

namespace DevExpress.CodeRush.CodeCompletion.NamingSuggestions.Statistics {
	public interface INamingSuggestionsStatsCollector {
		NamingSuggestionsStats Collect(SyntaxNode node);
	}
	public interface INamingSuggestionsStatsService {
		SearchModel GetModel(NamingSuggestionsTypeContext typeContext);
		NamingSuggestionsResult GetSuggestions(SearchModel model, string language, string prefix);
		void ClearAll();
		Task CollectProject(Project project);
	}
}
