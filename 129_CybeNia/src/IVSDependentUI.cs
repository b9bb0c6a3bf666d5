/*
 * UI contract to show, hide and close, and decide visibility from the active and focused windows.
 */
using DevExpress.CodeRush.Core;
using EnvDTE;

namespace CybeNia {
	public interface IVSDependentUI {
		void Show();
		void Hide();
		void Close();
		bool CanShow(Window activeDteWindow, Window focused);
	}
}
