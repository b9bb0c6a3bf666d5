/*
 * Bar manager whose helpers create PopupMenuSubItemLink links for BarSubItem items and default
 * links for all other items; the manager installs these helpers by overriding CreateHelpers.
 */
using DevExpress.ZenmeRix.Controls.XtraBars.Utils;
using DevExpress.ZenmeRix.Controls.XtraBars;

namespace JalmeVo {
	public class PopupMenuBarManager : BarManager {
		public PopupMenuBarManager(System.ComponentModel.IContainer container)
			: base(container) {
		}
		protected override BarManagerHelpers CreateHelpers() {
			return new PopupMenuBarManagerHelpers(this);
		}
	}
	public class PopupMenuBarManagerHelpers : BarManagerHelpers {
		public PopupMenuBarManagerHelpers(BarManager barManager) : base(barManager) {
		}
		public override BarItemLink CreateLink(BarItemLinkReadOnlyCollection links, BarItem item, object linkedObject) {
			// Only sub-menu items get the custom link; each other kind goes to the base class.
			if(item is BarSubItem) {
				return new PopupMenuSubItemLink(links, item, linkedObject);
			}
			return base.CreateLink(links, item, linkedObject);
		}
	}
}
