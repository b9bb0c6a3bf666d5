/*
 * Tracks the focused item of a menu exposed through IAccessible and reports the smart tag item
 * behind it to the base hint manager. Geometry properties return -1 or empty rectangles and the
 * opacity methods do nothing, so GetBestHintLocation relies on the focused item's accessible
 * location alone.
 */
using System;
using System.Drawing;

using DevExpress.CodeRush.Win32;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Win32.Interfaces;

using DevExpress.Refactor.Core;

namespace JalmeVo {
	public class VSHintManager : DevExpress.CodeRush.PlugInCore.BaseHintManager {
		private IAccessible _Menu = null;
		private IAccessible _MenuItem = null;

		public VSHintManager(IAccessible menu)
			: base() {

			if (menu == null)
				throw new ArgumentNullException("menu");
			_Menu = menu;
		}
		/// <summary>
		/// With the item at x 300, width 200 and y 150, the hint goes to (500 + Margin, 150); with
		/// no focused item or a failed location call the result is Point.Empty.
		/// </summary>
		protected override Point GetBestHintLocation() {
			if (_MenuItem == null) return Point.Empty;
			int x, y, w, h;
			if (HRESULT.Succeeded(_MenuItem.accLocation(out x, out y, out w, out h, null)))
				return new Point(x + w + Margin, y);
			else
				return Point.Empty;
		}
		protected override void MakeOpaque() {
		}
		protected override void MakeTransparent() {
		}
		protected override int MenuItemHeight { 
			get { return -1; }
		}
		protected override int MenuItemWidth { 
			get { return -1; }
		}
		protected override int SelectedIndex {
			get { return -1; }
		}
		protected override Rectangle MenuRect { 
			get { return Rectangle.Empty; }
		}
		protected override Rectangle SubMenuRect { 
			get { return Rectangle.Empty; }
		}
		/// <summary>
		/// Uses the item's description as the smart tag name. Submenu names and unknown names clear
		/// the selection, a SubMenuItem is selected within its provider, and any other item acts as
		/// its own provider with no submenu entry. A failed description call keeps the previous
		/// selection.
		/// </summary>
		public void ItemFocused(IAccessible child) {
			_MenuItem = child;
			if (_MenuItem == null) {
				ClearSelectedItem();
				return;
			}
			string name;
			if (!HRESULT.Succeeded(_MenuItem.accDescription(0, out name))) 
				return;
			if (SmartTagUtils.IsSubMenu(name)) {
				ClearSelectedItem();
			}
			else {
				ISmartTagItem item = CodeRush.SmartTags.GetSmartTagItem(name);
				if (item != null) {
					if (item is SubMenuItem) {
						SubMenuItem subMenuItem = (SubMenuItem)item;
						ISmartTagItem provider = subMenuItem.Provider;
						provider.SelectMenuItem(item);
						SetSelectedItem(provider, subMenuItem);
					}
					else {
						ISmartTagItem provider = (ISmartTagItem)item;
						provider.SelectMenuItem(null);
						SetSelectedItem(provider, null);
					}
				}
				else {
					ClearSelectedItem();
				}
			}
		}
	}
}
