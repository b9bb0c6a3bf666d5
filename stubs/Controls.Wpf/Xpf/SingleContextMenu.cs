// Stand-in for the control suite's single context menu: one popup menu is open at a time; showing one closes the one
// open before, and CloseActiveMenu closes the open one.
namespace DevExpress.Xpf.Bars {
    public static class SingleContextMenu {
        static PopupMenu activeMenu;

        internal static void SetActive(PopupMenu menu) {
            if(activeMenu != null && activeMenu != menu)
                activeMenu.ClosePopup();
            activeMenu = menu;
        }
        public static void CloseActiveMenu() {
            activeMenu?.ClosePopup();
            activeMenu = null;
        }
    }
}
