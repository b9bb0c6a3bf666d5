// Stand-in for the control suite's popup bar control (not served by any registry): the links of a
// popup or sub menu, one below the other, shown in a borderless form (Form) at a screen point.
// Pointing at a sub menu's link opens it to the right; clicking another link closes the menus.
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraBars.Forms;
using DevExpress.ZenmeRix.Controls.XtraBars.ViewInfo;

namespace DevExpress.ZenmeRix.Controls.XtraBars.Controls {
	public class CustomPopupBarControl : CustomControl, IPopup {
		IPopup parentPopup;
		BarCustomContainerItemLink openedLink;

		public CustomPopupBarControl(BarManager manager) {
			Manager = manager;
			LayoutStyle = ToolStripLayoutStyle.VerticalStackWithOverflow;
			GripStyle = ToolStripGripStyle.Hidden;
			CanOverflow = false;
			Dock = DockStyle.Fill;
		}
		public BarManager Manager { get; private set; }
		public ControlForm Form { get; set; }
		public override CustomControlViewInfo ViewInfo { get { return new CustomSubMenuBarControlViewInfo(this); } }
		/// <summary>Whether the form shows the control now.</summary>
		public bool IsOpened { get { return Form != null && Form.Visible; } }

		/// <summary>Shows the links; a sub menu link opens its menu when pointed at or clicked.</summary>
		internal void FillLinks(BarItemLinkCollection links) {
			foreach(BarItemLink link in links) {
				BarSubItemLink subLink = link as BarSubItemLink;
				if(subLink != null) subLink.HostedInPopup = true;
			}
			BarManager.FillStripItems(Items, links, true);
			foreach(BarItemLink link in links) {
				if(link.StripItem == null) continue;
				BarItemLink current = link;
				link.StripItem.MouseEnter += delegate { OpenLinkMenu(current as BarSubItemLink); };
				if(link is BarSubItemLink) link.StripItem.Click += delegate { OpenLinkMenu((BarSubItemLink)current); };
			}
		}
		/// <summary>Opens the sub menu of the link (none: closes the open one).</summary>
		void OpenLinkMenu(BarSubItemLink link) {
			if(openedLink == link && link != null && link.Opened) return;
			if(openedLink != null) openedLink.CloseMenu();
			openedLink = link;
			if(link != null) link.OpenMenu();
		}
		/// <summary>
		/// Shows the form at the point of the location (kept on the screen), sized to the links;
		/// the parent popup is closed with this one.
		/// </summary>
		public virtual void OpenPopup(LocationInfo locInfo, IPopup parentPopup) {
			this.parentPopup = parentPopup;
			if(Form == null) Form = new SubMenuControlForm(Manager, this);
			Form.ShowAt(locInfo);
		}
		/// <summary>Closes the open sub menu, then this popup.</summary>
		public virtual void ClosePopup() {
			if(openedLink != null) {
				BarCustomContainerItemLink link = openedLink;
				openedLink = null;
				link.CloseMenu();
			}
			if(!IsOpened) return;
			Form.Hide();
			OnClosed();
		}
		/// <summary>Told when the popup has closed.</summary>
		protected virtual void OnClosed() { }
		/// <summary>The popup that opened this one and so on up: the menu a click closes.</summary>
		IPopup RootPopup {
			get {
				IPopup root = this;
				CustomPopupBarControl control = this;
				while(control != null && control.parentPopup != null) {
					root = control.parentPopup;
					control = root as CustomPopupBarControl;
				}
				return root;
			}
		}
		protected override void OnItemClicked(ToolStripItemClickedEventArgs e) {
			base.OnItemClicked(e);
			if(!(e.ClickedItem.Tag is BarCustomContainerItemLink)) RootPopup.ClosePopup();
		}
		protected override void OnKeyDown(KeyEventArgs e) {
			base.OnKeyDown(e);
			if(e.KeyCode == Keys.Escape) ClosePopup();
		}
		protected override void Dispose(bool disposing) {
			if(disposing && Form != null && !Form.IsDisposed) {
				Form.Controls.Remove(this);
				Form.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
