using System.Windows.Forms;
using DevExpress.CodeRush.Win32;

namespace DevExpress.CodeRush.VSCore {
	/// <summary>
	/// Shows a modal warning owned by the given window.
	/// </summary>
	static class WarningDialog {
		public static void ShowDialog(HWND owner, string caption, string text) {
			MessageBox.Show(owner, text, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}
	}
}
