using System.Windows;

namespace DevExpress.CodeRush.Wpf {
	/// <summary>Shows a window modally over the application's main window (when it has another).</summary>
	public class DefaultDialogWindowService : IDialogWindowService {
		public bool? ShowDialog(Window window) {
			if (window == null)
				return null;
			Window owner = Application.Current?.MainWindow;
			if (window.Owner == null && owner != null && owner != window && owner.IsLoaded)
				window.Owner = owner;
			return window.ShowDialog();
		}
	}
}
