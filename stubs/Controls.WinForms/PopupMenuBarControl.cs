// Stand-in for the control suite's bar control of a popup menu (not served by any registry): the
// popup's links; the menu is told when it closes.
namespace DevExpress.ZenmeRix.Controls.XtraBars.Controls {
	public class PopupMenuBarControl : CustomPopupBarControl {
		readonly PopupMenu menu;
		public PopupMenuBarControl(BarManager manager, PopupMenu menu) : base(manager) {
			this.menu = menu;
		}
		protected override void OnClosed() {
			base.OnClosed();
			menu.OnClosed(this);
		}
	}
}
