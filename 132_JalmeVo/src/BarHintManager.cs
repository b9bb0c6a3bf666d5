/*
 * Computes hint placement and menu geometry for a hint shown beside an XtraBars popup menu,
 * answering the base hint manager's overrides from the bar manager's currently highlighted link
 * and the popup menu given to the constructor. Each property reads the highlighted link at the
 * moment it is queried, so results follow the current highlight. Most answers fall back to -1, 0,
 * Point.Empty or Rectangle.Empty when the manager, menu or highlighted link is missing.
 */
using System;
using System.Drawing;

using DevExpress.ZenmeRix.Controls.XtraBars;
using DevExpress.ZenmeRix.Controls.XtraBars.Controls;
using DevExpress.ZenmeRix.Controls.XtraBars.ViewInfo;

namespace JalmeVo {
	public class BarHintManager : DevExpress.CodeRush.PlugInCore.BaseHintManager {
		private BarManager _BarManager;
		private PopupMenu _PopupMenu;

		public BarHintManager(BarManager barManager, PopupMenu popupMenu) {
			_BarManager = barManager;
			_PopupMenu = popupMenu;
		}
		/// <summary>
		/// Returns the bar control hosting a link, or null when there is no link; callers cast the
		/// result and treat a non-popup control like a missing one.
		/// </summary>
		private object GetBarControl(BarItemLink link) {
			if (link == null)
				return null;
			else
				return link.BarControl;
		}
		/// <summary>
		/// Places the hint just right of the submenu form, level with the highlighted item: with
		/// the form at (100, 200), 150 wide, and the item's top at 30, the result is (250 + Margin,
		/// 230).
		/// </summary>
		protected override Point GetBestHintLocation() {
			BarItemLink highlightedLink = _BarManager.HighlightedLink;
			CustomPopupBarControl popup = GetBarControl(highlightedLink) as CustomPopupBarControl;
			if (popup == null) return Point.Empty;
			Rectangle selectedItemRect = popup.ViewInfo.GetLinkViewInfo(highlightedLink, LinkViewInfoRange.Bounds).Bounds;
			Rectangle submenuRect = popup.Form.Bounds;
			Point result = submenuRect.Location;
			result.Offset(submenuRect.Width + Margin, selectedItemRect.Top);
			return result;
		}
		/// <summary>
		/// The menu given to the constructor must be a HidablePopupMenu or this cast throws; a null
		/// menu is skipped.
		/// </summary>
		protected override void MakeOpaque() {
			if (_PopupMenu == null) return;
			((HidablePopupMenu)_PopupMenu).MakeOpaque();
		}
		protected override void MakeTransparent() {
			if (_PopupMenu == null) return;
			((HidablePopupMenu)_PopupMenu).MakeTransparent();
		}
		protected override int SelectedIndex {
			get { 
				if (_BarManager == null) return -1;
				if (_BarManager.HighlightedLink == null) return -1;
				if (_PopupMenu == null) return -1; 
				if (_PopupMenu.ItemLinks == null) return -1;
				return _PopupMenu.ItemLinks.IndexOf(_BarManager.HighlightedLink); 
			}
		}
		protected override int MenuItemHeight { 
			get { 
				if (_BarManager == null) return 0;
				if (_BarManager.HighlightedLink == null) return 0;
				if (_BarManager.HighlightedLink.Item == null) return 0;
				return _BarManager.HighlightedLink.Item.Height; 
			}
		}
		protected override int MenuItemWidth { 
			get { 
				if (_BarManager == null) return 0;
				if (_BarManager.HighlightedLink == null) return 0;
				if (_BarManager.HighlightedLink.Item == null) return 0;
				return _BarManager.HighlightedLink.Item.Width; 
			}
		}
		protected override Rectangle MenuRect { 
			get { 
				if (_PopupMenu == null) return Rectangle.Empty;
				return _PopupMenu.Bounds; 
			}
		}
		/// <summary>
		/// Returns the screen rectangle of the popup that shows the first open submenu's items,
		/// reached through its first visible link. An open submenu with no visible links stops the
		/// search with Rectangle.Empty.
		/// </summary>
		protected override Rectangle SubMenuRect { 
			get {
				BarItemLinkCollection links = _PopupMenu.ItemLinks;
				if (links != null) {
					foreach (BarItemLink link in links) {
						if (link is BarSubItemLink) {
							if (((link as BarSubItemLink).Opened)) {
								BarItemLinkReadOnlyCollection visibleLinks = (link as BarSubItemLink).VisibleLinks;
								if ((visibleLinks != null) && (visibleLinks.Count > 0)) {
									CustomPopupBarControl popup = GetBarControl(visibleLinks[0]) as CustomPopupBarControl;
									if (popup == null)
										return Rectangle.Empty;
									else
										return popup.RectangleToScreen(popup.ClientRectangle);
								}
								break;
							}
						}
					}
				}
				return Rectangle.Empty; 
			}
		}
	}
}
