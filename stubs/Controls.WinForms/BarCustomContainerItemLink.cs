// Stand-in for the control suite's link of an item that holds links (not served by any
// registry): the menu it opens, and its closing.
using DevExpress.ZenmeRix.Controls.XtraBars.Controls;

namespace DevExpress.ZenmeRix.Controls.XtraBars {
	public class BarCustomContainerItemLink : BarItemLink {
		public BarCustomContainerItemLink(BarItemLinkReadOnlyCollection links, BarItem item, object linkedObject)
			: base(links, item, linkedObject) {
		}
		/// <summary>The control of the menu this link opens; null before it first opens.</summary>
		internal CustomPopupBarControl MenuControl { get; set; }
		public bool Opened { get { return MenuControl != null && MenuControl.IsOpened; } }
		public void CloseMenu() {
			if(MenuControl != null) MenuControl.ClosePopup();
		}
	}
}
