/*
 * Carries the suggested names plus an optional preferred one, which defaults to null.
 */
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.CodeRush.CodeCompletion.NamingSuggestions {
    public class NamingSuggestionsResult {
        public NamingSuggestionsResult(IEnumerable<string> suggestions, string bestMatchSuggestion = null) {
            BestMatchSuggestion = bestMatchSuggestion;
            Suggestions = suggestions;
        }
        public string BestMatchSuggestion { get; }
        public IEnumerable<string> Suggestions { get; }
        /// <summary>
        /// A null result, a null sequence and an empty sequence all count as having nothing to
        /// offer. Any may start enumerating a lazy sequence.
        /// </summary>
        public static bool HasSuggestions(NamingSuggestionsResult result) {
            if (result == null)
                return false;
            if (result.Suggestions == null)
                return false;
            if (!result.Suggestions.Any())
                return false;
            return true;
        }
    }
}
