using System.Windows;

namespace DevExpress.CodeRush.Wpf {
	/// <summary>Shows a window modally: the dialog's result, null when it closed without one.</summary>
	public interface IDialogWindowService {
		bool? ShowDialog(Window window);
	}
}
