using System;

namespace DevExpress.CodeRush.Wpf.Controls {
	public class PerformSearchEventArgs : EventArgs {
		public PerformSearchEventArgs(string searchText) {
			SearchText = searchText;
		}
		public string SearchText { get; }
	}
}
