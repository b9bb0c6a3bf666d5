/*
 * Per-language hooks: whether suggestions apply for a context and trigger, which type context
 * applies, and which identifier token gets completed.
 */
using Microsoft.CodeAnalysis;
using DevExpress.CodeAnalysis;

namespace DevExpress.CodeRush.CodeCompletion.NamingSuggestions {
	public interface INamingSuggestionsLanguageFeature : ILanguageFeature {
		bool IsAvailable(NamingSuggestionsContext context, TriggerType triggerType);
		NamingSuggestionsTypeContext GetTypeContext(NamingSuggestionsContext context);
		SyntaxToken GetValidIdentifierToken(NamingSuggestionsContext context);
	}
}
