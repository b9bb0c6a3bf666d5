/*
 * Fills a naming suggestions completion set for a context. It takes suggestions from the
 * statistics service for the type context and prefix, and falls back to the name suggester when
 * those are empty. It then turns the strings into completions with the best match highlighted.
 */
using DevExpress.CodeRush.CodeCompletion.NamingSuggestions;
using DevExpress.CodeRush.CodeCompletion.NamingSuggestions.Statistics;
using Microsoft.VisualStudio.Language.Intellisense;
using System.Collections.Generic;

namespace DevExpress.CodeRush.VSCodeCompletion.NamingSuggestions {
	public class NamingSuggestionsManager : INamingSuggestionsManager {
		INamingSuggestionsStatsService statsService;
		INameSuggesterService nameSuggesterService;
		public NamingSuggestionsManager(INamingSuggestionsStatsService statsService, INameSuggesterService nameSuggesterService) {
			this.statsService = statsService;
			this.nameSuggesterService = nameSuggesterService;
		}
		/// <summary>
		/// With no suggestions, the set keeps its current completions. If the best-match string
		/// appears more than once, the last matching completion is the one highlighted.
		/// </summary>
		void AdjustCompletionSet(INamingSuggestionsCompletionSet completionSet, NamingSuggestionsResult result) {
			if(!NamingSuggestionsResult.HasSuggestions(result))
				return;
			List<Completion> completions = new List<Completion>();
			string bestMatch = result.BestMatchSuggestion;
			Completion bestMatchCompletion = null;
			foreach(string suggestion in result.Suggestions) {
				var completion = new Completion(suggestion);
				completions.Add(completion);
				if(suggestion == bestMatch)
					bestMatchCompletion = completion;
			}
			completionSet.SetCompletions(completions);
			// Both flags false highlight the best match as neither selected nor unique.
			if(bestMatchCompletion != null)
				completionSet.SelectionStatus = new CompletionSelectionStatus(bestMatchCompletion, false, false);
		}
		public void AdjustCompletionSet(NamingSuggestionsManagerContext context, INamingSuggestionsCompletionSet completionSet) {
			if(completionSet == null)
				return;
			if(context == null || context.TypeContext == null)
				return;
			var prefix = context.Prefix;
			var typeContext = context.TypeContext;
			// The search model is built once per completion set and reused on every refresh of
			// that set.
			if(completionSet.SearchModel == null)
				completionSet.SearchModel = statsService.GetModel(typeContext);
			var results = statsService.GetSuggestions(completionSet.SearchModel, typeContext.Language, prefix);
			if(!NamingSuggestionsResult.HasSuggestions(results))
				results = nameSuggesterService.Suggest(prefix);
			AdjustCompletionSet(completionSet, results);
		}
	}
}
