/*
 * Tracks which WPF context menu item has keyboard focus and drives the base hint manager from it.
 * Focusing a smart tag action selects its provider, and its sub-item if there is one, or else
 * clears the selection. Losing focus clears the selection only for the tracked item. The hint is
 * placed at the right edge of the focused item in screen coordinates, and the menu size, rectangle
 * and index overrides return -1 or empty values.
 */
using DevExpress.CodeRush.PlugInCore;
using System.Drawing;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using DevExpress.CodeRush.Core;
using DevExpress.Refactor.Core;

namespace DevExpress.ZenmeRix.MefComponents.SmartTags {
	class ContextMenuHintManager : BaseHintManager {
		MenuItem _MenuItem;
		/// <summary>
		/// Returns an empty point when no item is tracked, and the origin when the item has no
		/// presentation source, because PointToScreen would throw then. The width falls back to
		/// ActualWidth when it is not set; for example, an item at screen (100, 200) with width 150
		/// and Margin 4 gives (254, 200).
		/// </summary>
		protected override System.Drawing.Point GetBestHintLocation() {
			if(_MenuItem == null)
				return System.Drawing.Point.Empty;
			if(PresentationSource.FromVisual(_MenuItem) == null) {
				return new System.Drawing.Point(0, 0);
			}
			double menuItemWidth = _MenuItem.Width;
			if(double.IsNaN(menuItemWidth))
				menuItemWidth = _MenuItem.ActualWidth;
			System.Windows.Point screenPoint = _MenuItem.PointToScreen(new System.Windows.Point(0, 0));
			return new System.Drawing.Point((int)(screenPoint.X + menuItemWidth + Margin), (int)screenPoint.Y);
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
			get { return Rectangle.Empty;
			}
		}
		protected override Rectangle SubMenuRect {
			get { return Rectangle.Empty;
			}
		}
		#region Extensions
		public void ItemFocused(MenuItem child, ZenmeRixSmartTagAction action) {
			_MenuItem = child;
			if(_MenuItem == null) {
				ClearSelectedItem();
				return;
			}
			// Actions that open a submenu clear the selection instead of selecting anything.
			if(action.HasSubMenuItems) {
				ClearSelectedItem();
				return;
			}
			ISmartTagItem smartTagItem = action.SmartMenuItem;
			if(smartTagItem == null) {
				ClearSelectedItem();
				return;
			}
			// A sub-item is selected inside its provider; a top-level item acts as its own
			// provider and selects no item within it.
			if(smartTagItem is SubMenuItem) {
				SubMenuItem subMenuItem = (SubMenuItem)smartTagItem;
				ISmartTagItem smartTagProvider = subMenuItem.Provider;
				smartTagProvider.SelectMenuItem(smartTagItem);
				SetSelectedItem(smartTagProvider, subMenuItem);
			}
			else {
				ISmartTagItem smartTagProvider = smartTagItem;
				smartTagProvider.SelectMenuItem(null);
				SetSelectedItem(smartTagProvider, null);
			}
		}
		public void ItemLostFocus(MenuItem child) {
			// Compared by reference, so a lost-focus event from an item other than the tracked one
			// leaves the selection in place.
			if(_MenuItem == child) {
				ClearMenuItem();
			}
		}
		public void ClearMenuItem() {
			ClearSelectedItem();
			_MenuItem = null;
		}
		#endregion
	}
}
