using System;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows;
using System.Windows.Media;

namespace DevExpress.CodeRush.Intellisense.UI {
	/// <summary>
	/// The IntelliRush list's popup for the second engine, in its plainest form: the entries of the selected list (by their
	/// display text) over the view model it makes its data context; a double click commits an entry, and the mouse wheel
	/// the presenter passes on scrolls the list.
	/// </summary>
	public class IntelliRushView : UserControl {
		public IntelliRushView() {
			var viewModel = new IntelliRushViewModel();
			DataContext = viewModel;
			var list = new ListBox { DisplayMemberPath = nameof(CompletionModel.DisplayText) };
			list.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(nameof(IntelliRushViewModel.SelectedCompletionSet) + "." + nameof(CompletionSetViewModel.Completions) + ".Values"));
			list.MouseDoubleClick += (sender, e) => (list.SelectedItem as CompletionModel)?.CommitCommand?.Execute(null);
			Content = list;
			viewModel.RegisterService(new ListScroller(list));
		}

		/// <summary>Scrolls the list by the wheel's turns, three lines a notch.</summary>
		sealed class ListScroller : IListBoxMouseProcessorService {
			readonly ListBox list;
			public ListScroller(ListBox list) {
				this.list = list;
			}
			public bool UserSelectionInvoked { get; private set; }
			public void PreprocessMouseWheel(MouseWheelEventArgs e) {
				if (e != null && PreprocessMouseWheel(e.Delta))
					e.Handled = true;
			}
			public bool PreprocessMouseWheel(int delta) {
				ScrollViewer viewer = FindScrollViewer(list);
				if (viewer == null || delta == 0)
					return false;
				int lines = Math.Max(1, Math.Abs(delta) / Mouse.MouseWheelDeltaForOneLine) * SystemParameters.WheelScrollLines;
				for (int i = 0; i < lines; i++) {
					if (delta > 0)
						viewer.LineUp();
					else
						viewer.LineDown();
				}
				return true;
			}
			public void SetUserSelectionInvoked(bool value) {
				UserSelectionInvoked = value;
			}
			static ScrollViewer FindScrollViewer(Visual element) {
				if (element is ScrollViewer viewer)
					return viewer;
				for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++) {
					ScrollViewer found = VisualTreeHelper.GetChild(element, i) is Visual child ? FindScrollViewer(child) : null;
					if (found != null)
						return found;
				}
				return null;
			}
		}
	}
}
