using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using DevExpress.CodeRush.CodeIssues.UI.ViewModels;
using DevExpress.CodeRush.Wpf.Controls;

namespace DevExpress.CodeRush.CodeIssues.UI.Views {
	/// <summary>The code issues window's content: a search box that filters the issues, over their list (the selected one kept in the model).</summary>
	public class CodeIssuesView : UserControl {
		readonly SearchTextBox searchBox = new SearchTextBox();

		public CodeIssuesView() {
			var model = new CodeIssuesViewModel();
			DataContext = model;
			var list = new ListBox();
			list.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Issues"));
			list.SetBinding(Selector.SelectedItemProperty, new Binding("SelectedIssue") { Mode = BindingMode.TwoWay });
			searchBox.PerformSearch += (sender, e) => model.Filter = e.SearchText;
			var panel = new DockPanel();
			DockPanel.SetDock(searchBox, Dock.Top);
			panel.Children.Add(searchBox);
			panel.Children.Add(list);
			Content = panel;
		}

		/// <summary>Moves the focus into the search box; false when it can't take it (the window is not shown).</summary>
		public bool FocusSearchControl() {
			searchBox.FocusSearchControl();
			return searchBox.IsKeyboardFocusWithin;
		}
	}
}
