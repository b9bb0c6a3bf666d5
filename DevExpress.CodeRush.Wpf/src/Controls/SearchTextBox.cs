using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace DevExpress.CodeRush.Wpf.Controls {
	/// <summary>
	/// A search box: PerformSearch is raised with its text once typing pauses (SearchDelay), at once on
	/// Enter, and with an empty text on Escape, which also clears it.
	/// </summary>
	public class SearchTextBox : TextBox {
		readonly DispatcherTimer searchTimer;

		public SearchTextBox() {
			searchTimer = new DispatcherTimer { Interval = SearchDelay };
			searchTimer.Tick += (s, e) => RaisePerformSearch();
		}

		public event EventHandler<PerformSearchEventArgs> PerformSearch;
		public TimeSpan SearchDelay { get; set; } = TimeSpan.FromMilliseconds(300);

		/// <summary>Moves the keyboard focus into the box and selects its text.</summary>
		public void FocusSearchControl() {
			Focus();
			Keyboard.Focus(this);
			SelectAll();
		}
		protected override void OnTextChanged(TextChangedEventArgs e) {
			base.OnTextChanged(e);
			searchTimer.Stop();
			searchTimer.Interval = SearchDelay;
			searchTimer.Start();
		}
		protected override void OnKeyDown(KeyEventArgs e) {
			if (e.Key == Key.Enter) {
				RaisePerformSearch();
				e.Handled = true;
			} else if (e.Key == Key.Escape && !string.IsNullOrEmpty(Text)) {
				Text = string.Empty;
				RaisePerformSearch();
				e.Handled = true;
			}
			base.OnKeyDown(e);
		}
		void RaisePerformSearch() {
			searchTimer.Stop();
			PerformSearch?.Invoke(this, new PerformSearchEventArgs(Text ?? string.Empty));
		}
	}
}
