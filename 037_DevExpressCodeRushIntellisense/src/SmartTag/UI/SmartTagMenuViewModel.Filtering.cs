using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeAnalysis.UI.AlternativeSearching;
using DevExpress.CodeRush.Foundation.Intellisense.SmartTag;

namespace DevExpress.CodeRush.Intellisense.SmartTag.UI {
	/// <summary>The menu view model's list: the entries its search keeps, then the session's default action for the typed text.</summary>
	public partial class SmartTagMenuViewModel {
		ISuggestedAction defaultAction;
		SmartTagMenuItemViewModel defaultActionItem;

		/// <summary>
		/// The entries the last search kept, in its order, and after them the default action the session offers for
		/// the typed text (unless it is listed already); null while there is no model.
		/// </summary>
		internal IEnumerable<SmartTagMenuItemViewModel> GetFilteredItems() {
			SearchModel model = currenModel;
			if (model == null)
				return null;
			List<SmartTagMenuItemViewModel> result = model.FilteredItems.OfType<SmartTagMenuItemViewModel>().ToList();
			SmartTagMenuItemViewModel defaultItem = GetDefaultActionItem();
			if (defaultItem != null && !result.Any(x => x.SuggestedAction == defaultItem.SuggestedAction))
				result.Add(defaultItem);
			return result;
		}

		/// <summary>One entry per default action, so the selection stays on it while the text changes.</summary>
		SmartTagMenuItemViewModel GetDefaultActionItem() {
			ISuggestedAction action = Session?.GetDefaultAction(filterText);
			if (action == null)
				return null;
			if (action != defaultAction || defaultActionItem == null) {
				defaultAction = action;
				defaultActionItem = new SmartTagMenuItemViewModel(this, action, UseTreeViewLayout);
			}
			return defaultActionItem;
		}

		/// <summary>The menu loads while its session still collects; the progress follows.</summary>
		void UpdateLoadingState() {
			Loading = Session != null && Session.CollectingItems;
			SetShowLoadingProgress();
		}

		/// <summary>
		/// A search is needed when there are entries and something narrows or orders them: typed text, an active
		/// filter of the palette, sorting rules, or an earlier search whose narrowing must be undone.
		/// </summary>
		bool FilterNeeded(SearchModel model) {
			if (model == null || model.Items.IsDefaultOrEmpty)
				return false;
			if (!string.IsNullOrEmpty(filterText))
				return true;
			if (model.FilteredItems != model.Items)
				return true;
			if (FilterPallette != null && FilterPallette.GetActiveSearchRules().Any())
				return true;
			ISortingRule[] sortingRules = GetSortingRules();
			return sortingRules != null && sortingRules.Length > 0;
		}
	}
}
