using System.Threading;

namespace DevExpress.CodeAnalysis.UI.AlternativeSearching {
	/// <summary>An entry a list can filter by its text and sort by its sort text.</summary>
	public interface ISearchItem {
		string FilterText { get; }
		string SortText { get; }
	}

	/// <summary>What a search looks for: the typed filter text, and whether the search was called off.</summary>
	public interface ISearchContext {
		string FilterText { get; }
		bool IsCancellationRequested { get; }
	}

	/// <summary>A search context over a filter text alone, never called off unless a subclass says so.</summary>
	public class SimpleSearchContext : ISearchContext {
		public SimpleSearchContext(string filterText) {
			FilterText = filterText;
		}
		public string FilterText { get; }
		public virtual bool IsCancellationRequested => false;
	}

	/// <summary>
	/// A rule of a search: whether an entry matches the filter, and whether one entry matches it better than another
	/// (null: the rule has no opinion).
	/// </summary>
	public interface ISearchRule {
		bool? MatchesFilter(ISearchItem item, ISearchContext context);
		bool? IsBetterFilterMatch(ISearchItem item1, ISearchItem item2, ISearchContext context);
	}

	/// <summary>A rule that orders two entries: negative when the first goes before the second, 0 when it has no opinion.</summary>
	public interface ISortingRule {
		int Compare(ISearchItem item1, ISearchItem item2, ISearchContext context);
	}
}
