// Stand-in for the control suite's link of a sub item (not served by any registry): in a popup it
// opens the sub item's links as a menu of their own to its right (CreateSubBarControl makes the
// menu's control, OnCreateForm its form).
using System.Drawing;
using DevExpress.ZenmeRix.Controls.XtraBars.Controls;
using DevExpress.ZenmeRix.Controls.XtraBars.Forms;
using DevExpress.ZenmeRix.Controls.XtraBars.ViewInfo;

namespace DevExpress.ZenmeRix.Controls.XtraBars {
	public class BarSubItemLink : BarCustomContainerItemLink {
		public BarSubItemLink(BarItemLinkReadOnlyCollection links, BarItem item, object linkedObject)
			: base(links, item, linkedObject) {
		}
		/// <summary>Whether a popup control shows the link (its menu opens through OpenMenu, not as a drop-down).</summary>
		internal bool HostedInPopup { get; set; }
		BarSubItem SubItem { get { return (BarSubItem)Item; } }
		/// <summary>The sub item's links that show.</summary>
		public BarItemLinkReadOnlyCollection VisibleLinks {
			get {
				BarItemLinkReadOnlyCollection result = new BarItemLinkReadOnlyCollection();
				foreach(BarItemLink link in SubItem.ItemLinks)
					if(link.Visible && link.Item.IsVisible) result.List.Add(link);
				return result;
			}
		}
		public bool CanOpenMenu { get { return Enabled && VisibleLinks.Count > 0; } }
		protected virtual CustomPopupBarControl CreateSubBarControl() {
			return new SubMenuBarControl(Manager, this);
		}
		protected virtual void OnCreateForm() {
			MenuControl.Form = new SubMenuControlForm(Manager, MenuControl);
		}
		/// <summary>Opens the sub item's links to the right of the link.</summary>
		public void OpenMenu() {
			if(Opened) return;
			SubItem.RaisePopup();
			if(!CanOpenMenu) return;
			if(MenuControl == null || MenuControl.IsDisposed) {
				MenuControl = CreateSubBarControl();
				OnCreateForm();
			}
			MenuControl.FillLinks(SubItem.ItemLinks);
			Rectangle bounds = ScreenBounds;
			MenuControl.OpenPopup(new LocationInfo(new Point(bounds.Right, bounds.Top)), BarControl as IPopup);
		}
	}
}
