/*
 * List of filter item view models forming one group. The single-item constructor starts a group
 * with that item, and IsLast is a plain flag with no logic here.
 */
using System.Collections.Generic;
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.UI;
using DevExpress.CodeAnalysis.UI.AlternativeSearching;
using DevExpress.CodeRush.Foundation.Intellisense.SmartTag;

namespace DevExpress.CodeRush.Intellisense.SmartTag.UI {
    public class ItemsGroup : List<FilterItemViewModel> {
        public ItemsGroup()
            : base() {
        }

        public ItemsGroup(FilterItemViewModel filterItemViewModel)
            : base() {
            Add(filterItemViewModel);
        }

        public bool IsLast { get; set; }
    }
}
