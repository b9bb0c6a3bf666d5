/*
 * Turns a mouse press inside the filter view into a selection: it finds the list item under the
 * pointer, trying both columns and then the hierarchy column, and hands that item's FilterItem to
 * the view model.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DevExpress.IntelliRush.Core
{
    public partial class IRFilterView : UserControl
    {
        public IRFilterView()
        {
            InitializeComponent();
        }
        private void ContentPresenter_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Each lookup returns null when the click lies outside that list.
            ListBoxItem item = Part_Column0.ContainerFromElement(e.OriginalSource as DependencyObject) as ListBoxItem;
            if (item == null)
                item = Part_Column1.ContainerFromElement(e.OriginalSource as DependencyObject) as ListBoxItem;
            if (item == null)
                item = Part_HierarchyColumn.ContainerFromElement(e.OriginalSource as DependencyObject) as ListBoxItem;

            FilterViewModel viewModel = DataContext as FilterViewModel;
            if (viewModel != null)
                viewModel.OnItemSelected(item.DataContext as FilterViewModel.FilterItem);
        }
    }
}
