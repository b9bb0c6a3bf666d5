/*
 * Intercepts mouse presses so that clicking a filter inside a group's nested list makes it the
 * view model's active filter. A press is traced from its original source to the group container in
 * PART_GroupsListBox, then to the inner list box under that group, then to the filter item
 * container. Only if every step resolves is SetActiveFilter called and the event marked handled.
 */
using DevExpress.Xpf.Core.Native;

namespace DevExpress.CodeRush.Intellisense.SmartTag.UI {
    public partial class DefaultFiltersLayoutView {
        public DefaultFiltersLayoutView() {
            InitializeComponent();
        }
        public DefaultFiltersLayoutViewModel ViewModel { get => DataContext as DefaultFiltersLayoutViewModel; }
        protected override void OnMouseDown(System.Windows.Input.MouseButtonEventArgs e) {
            // A true result marks the event handled and skips the base handler; otherwise the
            // press takes the normal route.
            if(HandleMouseDown(e)) {
                e.Handled = true;
                return;
            }
            base.OnMouseDown(e);
        }
        bool HandleMouseDown(System.Windows.Input.MouseButtonEventArgs e) {
            try {
                if(ViewModel == default)
                    return false;
                System.Windows.Controls.ListBoxItem group = System.Windows.Controls.ItemsControl.ContainerFromElement(PART_GroupsListBox, e.OriginalSource as System.Windows.DependencyObject) as System.Windows.Controls.ListBoxItem;
                if(group == default)
                    return false;
                if(!(group.DataContext is ItemsGroup))
                    return false;
                // Searches the group container's descendants for the ListBox that holds that
                // group's filters.
                System.Windows.Controls.ListBox listBox = LayoutHelper.FindChild(group, (x => x as System.Windows.Controls.ListBox != default)) as System.Windows.Controls.ListBox;
                if (listBox == default)
                    return false;
                System.Windows.Controls.ListBoxItem item = System.Windows.Controls.ItemsControl.ContainerFromElement(listBox, e.OriginalSource as System.Windows.DependencyObject) as System.Windows.Controls.ListBoxItem;
                if(item == default)
                    return false;
                FilterItemViewModel filter = item.DataContext as FilterItemViewModel;
                if(filter == default)
                    return false;
                ViewModel.SetActiveFilter(filter);
                return true;
            } catch(System.Exception x) {
                DevExpress.CodeRush.Platform.Diagnostics.Log.SendException(x);
                return false;
            }
        }
    }
}
