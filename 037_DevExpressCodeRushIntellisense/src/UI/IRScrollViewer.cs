/*
 * Runs a one-shot callback the next time ScrollableHeight changes. The action is cleared after it
 * runs, even when it throws, and any exception is logged instead of being propagated.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using DevExpress.CodeRush.Platform.Diagnostics;

namespace DevExpress.CodeRush.Intellisense.UI {
    public class IRScrollViewer : ScrollViewer {
		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e) {
			base.OnPropertyChanged(e);
			if(e.Property == ScrollableHeightProperty)
				OnScrollableHeightPropertyChanged();
		}
		public Action ScrollableHeightChangedAction { get; set; }
		void OnScrollableHeightPropertyChanged() {
			try {
				Action action = ScrollableHeightChangedAction;
				if(action != null)
					action();
			}
			catch(Exception e) {
				Log.SendException(e);
			}
			finally {
				ScrollableHeightChangedAction = null;
			}
		}
	}
}
