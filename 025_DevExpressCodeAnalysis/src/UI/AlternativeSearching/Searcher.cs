using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeAnalysis.UI.AlternativeSearching {
	/// <summary>
	/// Filters a model's entries by the typed text and the given rules and ranks the ones kept: an entry is kept unless
	/// a rule says it doesn't match; better matches of the typed text come first, then the sorting rules' order, then
	/// the entries' own order. The best entry is selected.
	/// </summary>
	public class Searcher {
		readonly string filterText;
		readonly ISearchContext context;

		public Searcher(string filterText, ISearchContext context = null) {
			this.filterText = filterText ?? string.Empty;
			this.context = context ?? new SimpleSearchContext(this.filterText);
		}

		/// <summary>What the rules look at for an entry of the model (the entry itself unless a subclass says otherwise).</summary>
		protected virtual ISearchItem Convert(ISearchItem item) {
			return item;
		}

		/// <summary>A new model over the same entries with those kept, ranked; null when the search was called off.</summary>
		public SearchModel PerformSearch(SearchModel model, ISearchRule[] rules, ISortingRule[] sortingRules) {
			if (model == null)
				return null;
			rules = rules ?? new ISearchRule[0];
			var kept = new List<Candidate>();
			int index = 0;
			foreach (ISearchItem item in model.Items) {
				if (context.IsCancellationRequested)
					return null;
				ISearchItem converted = Convert(item);
				if (Matches(converted, rules))
					kept.Add(new Candidate(item, converted, index));
				index++;
			}
			var comparer = new SortingComparer(sortingRules, context);
			kept.Sort((x, y) => {
				int result = CompareMatch(x.Converted, y.Converted, rules);
				if (result == 0 && x.Converted != null && y.Converted != null)
					result = comparer.Compare(x.Converted, y.Converted);
				return result != 0 ? result : x.Index.CompareTo(y.Index);
			});
			if (context.IsCancellationRequested)
				return null;
			var result = new SearchModel(model.Items);
			result.FilteredItems = ImmutableArray.CreateRange(kept.Select(x => x.Item));
			result.SelectedItem = result.FilteredItems.FirstOrDefault();
			return result;
		}

		bool Matches(ISearchItem item, ISearchRule[] rules) {
			if (item == null)
				return filterText.Length == 0;
			foreach (ISearchRule rule in rules)
				if (rule != null && rule.MatchesFilter(item, context) == false)
					return false;
			return true;
		}

		/// <summary>Negative when the first entry matches better (the first rule with an opinion decides).</summary>
		int CompareMatch(ISearchItem item1, ISearchItem item2, ISearchRule[] rules) {
			if (item1 == null || item2 == null)
				return item1 == item2 ? 0 : item1 == null ? 1 : -1;
			foreach (ISearchRule rule in rules) {
				bool? better = rule?.IsBetterFilterMatch(item1, item2, context);
				if (better == true)
					return -1;
				if (better == false) {
					if (rule.IsBetterFilterMatch(item2, item1, context) == true)
						return 1;
					continue;
				}
			}
			return 0;
		}

		struct Candidate {
			public Candidate(ISearchItem item, ISearchItem converted, int index) {
				Item = item;
				Converted = converted;
				Index = index;
			}
			public ISearchItem Item { get; }
			public ISearchItem Converted { get; }
			public int Index { get; }
		}
	}

	/// <summary>Orders entries by the sorting rules, the first rule with an opinion deciding; Reverse turns the order round.</summary>
	public class SortingComparer : IComparer<ISearchItem> {
		readonly ISortingRule[] rules;
		readonly ISearchContext context;
		public SortingComparer(ISortingRule[] rules, ISearchContext context) {
			this.rules = rules ?? new ISortingRule[0];
			this.context = context;
		}
		public bool Reverse { get; set; }
		public int Compare(ISearchItem x, ISearchItem y) {
			foreach (ISortingRule rule in rules) {
				int result = rule == null ? 0 : rule.Compare(x, y, context);
				if (result != 0)
					return Reverse ? -result : result;
			}
			return 0;
		}
	}

	/// <summary>Splits an entry's text into its words, for matching typed text against the words' starts.</summary>
	public interface IWordSpansFactory {
		IEnumerable<TextSpan> GetWordSpans(string text);
	}

	/// <summary>
	/// Words are runs of letters and digits, and a capital letter after a small one (or before a small one, after
	/// capitals) starts a new word: "DecomposeParameter" gives "Decompose" and "Parameter", "XMLReader" gives "XML" and
	/// "Reader".
	/// </summary>
	public class DefaultWordSpansFactory : IWordSpansFactory {
		public IEnumerable<TextSpan> GetWordSpans(string text) {
			var result = new List<TextSpan>();
			if (string.IsNullOrEmpty(text))
				return result;
			int start = -1;
			for (int i = 0; i < text.Length; i++) {
				char ch = text[i];
				if (!char.IsLetterOrDigit(ch)) {
					if (start >= 0)
						result.Add(TextSpan.FromBounds(start, i));
					start = -1;
					continue;
				}
				if (start < 0) {
					start = i;
					continue;
				}
				char prev = text[i - 1];
				bool newWord = char.IsUpper(ch) && (char.IsLower(prev) || char.IsDigit(prev))
					|| char.IsUpper(ch) && char.IsUpper(prev) && i + 1 < text.Length && char.IsLower(text[i + 1]);
				if (newWord) {
					result.Add(TextSpan.FromBounds(start, i));
					start = i;
				}
			}
			if (start >= 0)
				result.Add(TextSpan.FromBounds(start, text.Length));
			return result;
		}
	}

	/// <summary>
	/// The typed text's rule (case ignored): an entry matches when its filter text starts with the typed text, holds it,
	/// or the typed text runs over the starts of its words in order ("dp" or "decpar" for "Decompose Parameter").
	/// A better match: a start of the whole text, then a start of a word, then a word-start run, then a text within.
	/// No typed text matches all entries.
	/// </summary>
	public class DefaultSearchRule : ISearchRule {
		const int NoMatch = int.MaxValue;
		public Func<IWordSpansFactory> WordSpansFactoryProvider { get; set; }

		IWordSpansFactory WordSpansFactory => WordSpansFactoryProvider?.Invoke() ?? new DefaultWordSpansFactory();

		public bool? MatchesFilter(ISearchItem item, ISearchContext context) {
			string filter = context?.FilterText;
			if (string.IsNullOrEmpty(filter))
				return true;
			return GetRank(item?.FilterText, filter) != NoMatch;
		}

		public bool? IsBetterFilterMatch(ISearchItem item1, ISearchItem item2, ISearchContext context) {
			string filter = context?.FilterText;
			if (string.IsNullOrEmpty(filter))
				return null;
			int rank1 = GetRank(item1?.FilterText, filter);
			int rank2 = GetRank(item2?.FilterText, filter);
			if (rank1 == rank2)
				return null;
			return rank1 < rank2;
		}

		/// <summary>0: the text starts with the filter; 1: a word starts with it; 2: the words' starts spell it; 3: it is within.</summary>
		int GetRank(string text, string filter) {
			if (string.IsNullOrEmpty(text))
				return NoMatch;
			if (text.StartsWith(filter, StringComparison.OrdinalIgnoreCase))
				return 0;
			List<TextSpan> words = WordSpansFactory.GetWordSpans(text).ToList();
			foreach (TextSpan word in words)
				if (string.Compare(text, word.Start, filter, 0, filter.Length, StringComparison.OrdinalIgnoreCase) == 0 && word.Start + filter.Length <= text.Length)
					return 1;
			if (MatchesWordStarts(text, words, 0, filter.Replace(" ", ""), 0))
				return 2;
			if (text.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0)
				return 3;
			return NoMatch;
		}

		/// <summary>Whether the filter, from filterIndex on, is a run of prefixes of the words from wordIndex on, in order.</summary>
		static bool MatchesWordStarts(string text, List<TextSpan> words, int wordIndex, string filter, int filterIndex) {
			if (filterIndex == filter.Length)
				return true;
			for (int w = wordIndex; w < words.Count; w++) {
				TextSpan word = words[w];
				int length = 0;
				while (length < word.Length && filterIndex + length < filter.Length
					&& char.ToUpperInvariant(text[word.Start + length]) == char.ToUpperInvariant(filter[filterIndex + length])) {
					length++;
					if (MatchesWordStarts(text, words, w + 1, filter, filterIndex + length))
						return true;
				}
			}
			return false;
		}
	}
}
