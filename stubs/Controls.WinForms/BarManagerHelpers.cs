// Stand-in for the control suite's bar manager helpers (not served by any registry): they make
// the link of an item added to a bar or menu, which a manager may change by its own helpers.
namespace DevExpress.ZenmeRix.Controls.XtraBars.Utils {
	public class BarManagerHelpers {
		public BarManagerHelpers(BarManager barManager) {
			Manager = barManager;
		}
		public BarManager Manager { get; private set; }
		/// <summary>The link of the item in the links of linkedObject (a bar, menu or sub item); a sub item's opens its menu.</summary>
		public virtual BarItemLink CreateLink(BarItemLinkReadOnlyCollection links, BarItem item, object linkedObject) {
			if(item is BarSubItem)
				return new BarSubItemLink(links, item, linkedObject);
			if(item is BarButtonItem)
				return new BarButtonItemLink(links, item, linkedObject);
			return new BarItemLink(links, item, linkedObject);
		}
	}
}
