/*
 * Picks the tree view template when the item is a SmartTagMenuViewModel with UseTreeViewLayout
 * set. Every other item, including one that is not such a view model, gets the list box template.
 */
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.CodeRush.Intellisense.SmartTag.UI {
    class ItemsPresenterTemplateSelector : DataTemplateSelector {
        public override DataTemplate SelectTemplate(object item, DependencyObject container) {
            SmartTagMenuViewModel viewModel = item as SmartTagMenuViewModel;
            if (viewModel == null)
                return ListBoxTemplate;
            if(viewModel.UseTreeViewLayout)
                return TreeViewTemplate;
            return ListBoxTemplate;
        }

        public DataTemplate ListBoxTemplate { get; set; }

        public DataTemplate TreeViewTemplate { get; set; }
    }
}
