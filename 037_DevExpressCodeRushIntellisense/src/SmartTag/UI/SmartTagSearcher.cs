/*
 * Maps each search item to the suggested action behind a smart-tag menu view model.
 */
using DevExpress.CodeAnalysis.UI;
using DevExpress.CodeAnalysis.UI.AlternativeSearching;

namespace DevExpress.CodeRush.Intellisense.SmartTag.UI {
    class SmartTagSearcher : Searcher {
        public SmartTagSearcher(string filterText, ISearchContext context = null) : base(filterText, context) {
        }
        protected override ISearchItem Convert(ISearchItem item) {
            SmartTagMenuItemViewModel viewModel = item as SmartTagMenuItemViewModel;
            // Items that are not smart-tag menu view models convert to null.
            if(viewModel == null)
                return null;
            // Null also results when the suggested action does not implement ISearchItem.
            return viewModel.SuggestedAction as ISearchItem;
        }
    }
}
