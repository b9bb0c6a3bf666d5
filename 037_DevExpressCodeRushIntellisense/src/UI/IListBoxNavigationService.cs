/*
 * Adds to mouse processing: opening and closing a submenu and reporting its state, scrolling the
 * selected item into view (optionally centered), and starting a bulk operation.
 */
namespace DevExpress.CodeRush.Intellisense.UI {
    public interface IListBoxNavigationService : IListBoxMouseProcessorService {
        bool IsSubmenuOpen { get; }

        void OpenSubMenu();
        void CloseSubMenu();
        void EnsureSelectedItemIsVisible(bool centerItem);
        void BeginBulkOperation();
    }
}
