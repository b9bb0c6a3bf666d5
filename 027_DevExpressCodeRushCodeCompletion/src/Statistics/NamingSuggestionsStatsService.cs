using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;
using DevExpress.CodeAnalysis.UI.AlternativeSearching;
using DevExpress.CodeRush.CodeCompletion.NamingSuggestions.CSharp;
using DevExpress.CodeRush.CodeCompletion.NamingSuggestions.Options;
using DevExpress.CodeRush.CodeCompletion.NamingSuggestions.VisualBasic;

namespace DevExpress.CodeRush.CodeCompletion.NamingSuggestions.Statistics {
	/// <summary>
	/// The names the solution's own declarations use, counted per project by the language's collector; a model lists
	/// those given to a declaration's kind and type, and suggestions are the ones that start with what was typed.
	/// </summary>
	[Export(typeof(INamingSuggestionsStatsService))]
	public class NamingSuggestionsStatsService : INamingSuggestionsStatsService {
		/// <summary>Each project's statistics, one per document, with the language of the project.</summary>
		readonly ConcurrentDictionary<ProjectId, Tuple<string, NamingSuggestionsStats[]>> statsByProject = new ConcurrentDictionary<ProjectId, Tuple<string, NamingSuggestionsStats[]>>();

		[Import]
		internal INamingSuggestionsOptionsProvider OptionsProvider { get; set; }

		static INamingSuggestionsStatsCollector CreateCollector(string language) {
			if (language == LanguageNames.CSharp)
				return new CSNamingSuggestionsStatsCollector();
			if (language == LanguageNames.VisualBasic)
				return new VBNamingSuggestionsStatsCollector();
			return null;
		}

		public async Task CollectProject(Project project) {
			if (project == null)
				return;
			var collector = CreateCollector(project.Language);
			if (collector == null || !OptionsProvider.IsEnabledSolutionUsagesStats(project.Language))
				return;
			var stats = new List<NamingSuggestionsStats>();
			foreach (Document document in project.Documents) {
				SyntaxNode root = await document.GetSyntaxRootAsync().ConfigureAwait(false);
				if (root != null)
					stats.Add(collector.Collect(root));
			}
			// A project collected again replaces what it had.
			statsByProject[project.Id] = Tuple.Create(project.Language, stats.ToArray());
		}

		public void ClearAll() {
			statsByProject.Clear();
		}

		public SearchModel GetModel(NamingSuggestionsTypeContext typeContext) {
			if (typeContext == null || String.IsNullOrEmpty(typeContext.TypeName))
				return null;
			var counts = new Dictionary<string, int>();
			foreach (var project in statsByProject.Values) {
				if (project.Item1 != typeContext.Language)
					continue;
				foreach (NamingSuggestionsStats stats in project.Item2) {
					Dictionary<string, int> repository = stats.GetTypeRepository(typeContext.DeclarationType, typeContext.TypeName);
					if (repository == null)
						continue;
					foreach (var pair in repository) {
						int current;
						counts.TryGetValue(pair.Key, out current);
						counts[pair.Key] = current + pair.Value;
					}
				}
			}
			return new NamingSuggestionsSearchModel(counts.OrderByDescending(pair => pair.Value).ThenBy(pair => pair.Key, StringComparer.Ordinal).Select(pair => pair.Key).ToList());
		}

		/// <summary>Null when the statistics are switched off for the language or no counted name starts with the prefix.</summary>
		public NamingSuggestionsResult GetSuggestions(SearchModel model, string language, string prefix) {
			var namesModel = model as NamingSuggestionsSearchModel;
			if (namesModel == null || !OptionsProvider.IsEnabledSolutionUsagesStats(language))
				return null;
			StringComparison comparison = language == LanguageNames.VisualBasic ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
			List<string> names = namesModel.Names.Where(name => String.IsNullOrEmpty(prefix) || name.StartsWith(prefix, comparison)).ToList();
			if (names.Count == 0)
				return null;
			return new NamingSuggestionsResult(names, names[0]);
		}
	}
}
