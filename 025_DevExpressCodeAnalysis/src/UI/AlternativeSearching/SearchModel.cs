using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

namespace DevExpress.CodeAnalysis.UI.AlternativeSearching {
	/// <summary>
	/// What a list searches: all its entries, the ones the last search kept (in their ranked order) and the entry to
	/// select. The naming suggestions' statistics service makes one per declaration and the completion set keeps it;
	/// the smart-tag menu makes one of its entries and the searcher a new one per search.
	/// </summary>
	public class SearchModel {
		/// <summary>A model of no entries, for one that searches something else (the naming suggestions' names).</summary>
		protected SearchModel() : this(null) {
		}
		public SearchModel(IEnumerable<ISearchItem> items) {
			Items = items == null ? ImmutableArray<ISearchItem>.Empty : items.ToImmutableArray();
			FilteredItems = Items;
		}
		public ImmutableArray<ISearchItem> Items { get; set; }
		public ImmutableArray<ISearchItem> FilteredItems { get; set; }
		public ISearchItem SelectedItem { get; set; }
	}
}
