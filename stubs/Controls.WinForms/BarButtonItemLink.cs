// Stand-in for the control suite's link of a button item (not served by any registry): a button on a bar or menu
// whose drop-down (its popup menu or control) it can open below itself.
using System.Drawing;

namespace DevExpress.ZenmeRix.Controls.XtraBars {
	public class BarButtonItemLink : BarItemLink {
		public BarButtonItemLink(BarItemLinkReadOnlyCollection links, BarItem item, object linkedObject) : base(links, item, linkedObject) { }
		/// <summary>Opens the button's drop-down below the link; a button without one opens nothing.</summary>
		public void ShowPopup() {
			BarButtonItem button = Item as BarButtonItem;
			if(button != null && button.DropDownControl != null)
				button.DropDownControl.ShowPopup(ScreenBounds.Location + new Size(0, Bounds.Height));
		}
	}
}
