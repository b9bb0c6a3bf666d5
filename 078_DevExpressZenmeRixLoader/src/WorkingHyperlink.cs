/*
 * A WPF hyperlink that opens its NavigateUri through Process.Start on click, or when Space is
 * pressed and released on it; any exception while opening, such as from a null or relative
 * NavigateUri, is swallowed.
 */
#pragma warning disable 1591

namespace DevExpress.ZenmeRix.Loader {
	using System.Diagnostics;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Documents;
	using System.Windows.Input;
	public partial class WorkingHyperlink : Hyperlink {
		public WorkingHyperlink() : base() {
			this.InitializeComponent();
		}
		void hyperlink_Click(object sender, RoutedEventArgs e) {
			OpenUrl((Hyperlink)sender);
		}
		static void OpenUrl(Hyperlink hyperlink) {
			try {
				string url = hyperlink.NavigateUri.AbsoluteUri;
				if(!string.IsNullOrEmpty(url))
					Process.Start(url);
			}
			catch {
			}
		}
		private void Hyperlink_KeyDown(object sender, KeyEventArgs e) {
			if(e.Key == Key.Space)
				spaseInDown = true;
		}
		/// <summary>
		/// Set on Space key-down, so key-up opens the link only when the press also began here.
		/// </summary>
		bool spaseInDown = false;
		private void Hyperlink_KeyUp(object sender, KeyEventArgs e) {
			if(e.Key == Key.Space && spaseInDown) 
					OpenUrl((Hyperlink) sender);
			spaseInDown = false;
		}
	}
}
