// Stand-in for the control suite's bar control of a sub menu (not served by any registry): the
// links of the sub item whose link opened it; the item is told when it closes.
namespace DevExpress.ZenmeRix.Controls.XtraBars.Controls {
	public class SubMenuBarControl : CustomPopupBarControl {
		public SubMenuBarControl(BarManager barManager, BarCustomContainerItemLink containerLink) : base(barManager) {
			ContainerLink = containerLink;
		}
		public BarCustomContainerItemLink ContainerLink { get; private set; }
		protected override void OnClosed() {
			base.OnClosed();
			BarSubItem item = ContainerLink.Item as BarSubItem;
			if(item != null) item.RaiseCloseUp();
		}
	}
}
