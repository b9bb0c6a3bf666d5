/*
 * Declares list box services; because the navigation interface extends the mouse interface, every
 * navigation service also handles mouse wheel preprocessing and the user-selection flag.
 */
using Microsoft.VisualStudio.Language.Intellisense;

namespace DevExpress.IntelliRush.Core {
	public interface IListBoxMouseProcessorService {
		void PreprocessMouseWheel(System.Windows.Input.MouseWheelEventArgs e);
		void SetUserSelectionInvoked(bool value);
	}
	public interface IListBoxNavigationService : IListBoxMouseProcessorService {
		bool IsSubmenuOpen { get; }
		void OpenSubMenu();
		void CloseSubMenu();
		void EnsureSelectedItemIsVisible(bool centerItem);
	}
}
