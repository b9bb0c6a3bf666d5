/*
 * Contract for producing naming suggestions from a typed name prefix.
 */
namespace DevExpress.CodeRush.CodeCompletion.NamingSuggestions {
	public interface INameSuggesterService {
		NamingSuggestionsResult Suggest(string prefix);
	}
}
