using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using DevExpress.CodeRush.ContinuousTesting.UI.ViewModel;
using DevExpress.CodeRush.Wpf.Controls;

namespace DevExpress.CodeRush.ContinuousTesting.UI.View {
	/// <summary>The code coverage window's content: a search box over the covered methods, and the tests that reach the selected one.</summary>
	public class CodeCoverageView : UserControl {
		readonly SearchTextBox searchBox = new SearchTextBox();

		public CodeCoverageView() {
			var model = new CodeCoverageViewModel();
			DataContext = model;
			var methods = new ListBox();
			methods.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Methods"));
			methods.SetBinding(Selector.SelectedItemProperty, new Binding("SelectedMethod") { Mode = BindingMode.TwoWay });
			methods.MouseDoubleClick += (sender, e) => model.NavigateToSelected();
			var tests = new ListBox();
			tests.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("CoveringTests"));
			searchBox.PerformSearch += (sender, e) => model.Filter = e.SearchText;
			var panel = new DockPanel();
			DockPanel.SetDock(searchBox, Dock.Top);
			DockPanel.SetDock(tests, Dock.Bottom);
			panel.Children.Add(searchBox);
			panel.Children.Add(tests);
			panel.Children.Add(methods);
			Content = panel;
		}

		/// <summary>Moves the focus into the search box; false when it can't take it (the window is not shown).</summary>
		public bool FocusSearchControl() {
			searchBox.FocusSearchControl();
			return searchBox.IsKeyboardFocusWithin;
		}
	}
}
