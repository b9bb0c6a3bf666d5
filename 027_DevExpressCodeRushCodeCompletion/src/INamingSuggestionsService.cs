/*
 * Session-level service: decides availability per trigger, exposes type context and identifier
 * token, commits a chosen name, lists names already used.
 */
using System.Collections.Generic;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeRush.CodeCompletion.NamingSuggestions {
	public interface INamingSuggestionsService {
		bool ShouldBeAvailable(TriggerType triggerType);
		NamingSuggestionsTypeContext GetTypeContext();
		SyntaxToken GetValidIdentifierToken();
		bool CommitCompletion(string newName);
		IEnumerable<string> LookupAlreadyUsedNames();
	}
}
