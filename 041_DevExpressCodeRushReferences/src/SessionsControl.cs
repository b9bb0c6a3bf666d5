using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using DevExpress.CodeRush.Foundation.References.ViewModels;
using DevExpress.CodeRush.References.UI.ViewModels;
using DevExpress.CodeRush.Wpf.TreeView.ViewModel;

namespace DevExpress.CodeRush.References {
	/// <summary>
	/// The sessions of the references window as tabs (its data context is the <see cref="SessionsViewModel"/>): each
	/// shows its session's tree; the selected tab is the active session, the selected row the session's, and a
	/// double click or Enter on a place asks to open it.
	/// </summary>
	public class SessionsControl : UserControl {
		readonly TabControl tabs = new TabControl();

		public SessionsControl() {
			tabs.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Sessions"));
			tabs.SetBinding(Selector.SelectedItemProperty, new Binding("ActiveSession") { Mode = BindingMode.TwoWay });
			tabs.DisplayMemberPath = "Name";
			var tree = new FrameworkElementFactory(typeof(TreeView));
			tree.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Model.FilteringModel.Symbols"));
			var row = new HierarchicalDataTemplate(typeof(TreeViewItemViewModel)) { ItemsSource = new Binding("Children") };
			var text = new FrameworkElementFactory(typeof(TextBlock));
			text.SetBinding(TextBlock.TextProperty, new Binding("DisplayName"));
			row.VisualTree = text;
			tree.SetValue(ItemsControl.ItemTemplateProperty, row);
			var itemStyle = new Style(typeof(TreeViewItem));
			itemStyle.Setters.Add(new Setter(TreeViewItem.IsExpandedProperty, new Binding("IsExpanded") { Mode = BindingMode.TwoWay }));
			tree.SetValue(ItemsControl.ItemContainerStyleProperty, itemStyle);
			tree.AddHandler(TreeView.SelectedItemChangedEvent, new RoutedPropertyChangedEventHandler<object>(ehSelectedItemChanged));
			tree.AddHandler(Control.MouseDoubleClickEvent, new MouseButtonEventHandler((s, e) => OpenSelected(s as TreeView)));
			tree.AddHandler(UIElement.KeyDownEvent, new KeyEventHandler((s, e) => { if (e.Key == Key.Enter) OpenSelected(s as TreeView); }));
			tabs.ContentTemplate = new DataTemplate(typeof(SessionViewModel)) { VisualTree = tree };
			Content = tabs;
		}
		static void ehSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e) {
			var session = (sender as FrameworkElement)?.DataContext as SessionViewModel;
			if (session != null)
				session.Model.SelectedRow = e.NewValue;
		}
		static void OpenSelected(TreeView tree) {
			var location = tree?.SelectedItem as ILocationViewModel;
			var session = tree?.DataContext as SessionViewModel;
			if (location != null && session != null)
				session.NavigateToLocation(location);
		}
		/// <summary>Moves the keyboard focus to the active session's tree unless it is there already.</summary>
		public void FocusListIfNeeded() {
			TreeView tree = FindTree(tabs);
			if (tree != null && !tree.IsKeyboardFocusWithin)
				tree.Focus();
		}
		static TreeView FindTree(DependencyObject parent) {
			for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent); i++) {
				DependencyObject child = System.Windows.Media.VisualTreeHelper.GetChild(parent, i);
				TreeView tree = child as TreeView ?? FindTree(child);
				if (tree != null)
					return tree;
			}
			return null;
		}
	}
}
