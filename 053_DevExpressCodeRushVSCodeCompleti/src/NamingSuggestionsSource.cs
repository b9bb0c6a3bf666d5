/*
 * Completion source that adds the naming suggestions set to a session, but only when no other
 * completion set is present and the feature is enabled for its language.
 */
using DevExpress.CodeRush.CodeCompletion.NamingSuggestions.Options;
using Microsoft.VisualStudio.Language.Intellisense;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.CodeRush.VSCodeCompletion.NamingSuggestions {
	class NamingSuggestionsSource : ICompletionSource {
		INamingSuggestionsManager manager;
		INamingSuggestionsManagerContextFactory contextFactory;
		INamingSuggestionsOptionsProvider optionsProvider;
		string language;
		public NamingSuggestionsSource(INamingSuggestionsManager manager, INamingSuggestionsManagerContextFactory contextFactory, string language, INamingSuggestionsOptionsProvider optionsProvider) {
			this.manager = manager;
			this.contextFactory = contextFactory;
			this.language = language;
			this.optionsProvider = optionsProvider;
		}
		public void AugmentCompletionSession(ICompletionSession session, IList<CompletionSet> completionSets) {
			if(!optionsProvider.IsEnabled(language))
				return;
			if(session == null)
				return;
			// Checking both the incoming list and the session's own sets keeps this set the only
			// one, which RefreshSession relies on.
			if(completionSets != null && completionSets.Any())
				return;
			if(session != null && session.CompletionSets != null && session.CompletionSets.Any())
				return;
			var context = contextFactory.CreateContext(session);
			if(context == null)
				return;
			if(!contextFactory.ShouldBeAvailable(session))
				return;
			// The set's applicable span comes from the context, and the manager fills the set
			// before it is handed to the session.
			NamingSuggestionsCompletionSet completionSet = new NamingSuggestionsCompletionSet(context.ApplicableTo);
			manager.AdjustCompletionSet(context, completionSet);
			completionSets.Add(completionSet);
		}
		public void Dispose() { }
	}
}
