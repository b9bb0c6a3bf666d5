using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Text.Editor;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using DevExpress.CodeRush.Diagnostics.Internal;
namespace DevExpress.ZenmeRix.MefComponents.SmartTags {
	/// <summary>
	/// SmartTagSubMenu displays a menu for a set of action sets.
	/// The action sets correspond to the actions in a menu item in a smart tag menu.
	/// </summary>
	public class SmartTagSubMenu {
		#region Fields
		private ContextMenu _Menu;
		private ContextMenuItemKeyboardFocusMonitor _FocusMonitor;
		#endregion

		#region Ctor
		private SmartTagSubMenu(ContextMenu menu) {
			_Menu = menu;
		}
		#endregion

		#region Show Helpers
		/// <summary>
		/// Separators go only between action sets, never before the first or after the last, so a
		/// single set yields no separator at all.
		/// </summary>
		static IEnumerable<object> GetMenuItemsForActionSetList(IEnumerable<SmartTagActionSet> actionSets, List<ISmartTagAction> presented) {
			var list = new List<object>();
			//foreach action set
			bool first = true;
			foreach (var actionSet in actionSets) {
				if (!first)
					//add a separator
					list.Add(new Separator());
				else {
					first = false;
				}
				list.AddRange(GetMenuItemsForActionSet(actionSet, presented));
			}
			return list;
		}

		static IEnumerable<object> GetMenuItemsForActionSet(SmartTagActionSet actionSet, List<ISmartTagAction> presented) {
			var list = new List<object>();
			//foreach action in action set
			foreach (var action in actionSet.Actions) {
				// Actions already in the presented list are skipped; a null list means nothing is
				// filtered.
				if (presented != null && presented.Contains(action))
					continue;
				//create a menu item and add it to the collection
				list.Add(GetMenuItemForAction(action));
			}
			return list;
		}
		static MenuItem GetMenuItemForAction(ISmartTagAction action) {
			//create a menu item for the display of the smart tag
			Image icon = new Image() { Source = action.Icon };
			MenuItem menuItem = new MenuItem() {
				Header = action.DisplayText,
				Icon = icon,
				Command = new ZenmeRixSmartTagMenuCommand(action)
			};
			//recursively create submenu items if appropriate
			if (action.ActionSets != null && action.ActionSets.Count > 0)
				AddSubItems(menuItem.Items, action.ActionSets, false, false);
			return menuItem;
		}
		private void Show() {
			// The handlers are attached just before opening so Closed can detach them; one menu
			// instance is shown only once.
			_Menu.Opened += ehMenuOpened;
			_Menu.Closed += ehMenuClosed;
			//show the menu
			_Menu.IsOpen = true;
		}

		void ehMenuOpened(object sender, RoutedEventArgs e) {
			try {
				// The focus monitor is created lazily on the first Opened event, and a new one is
				// made for each shown menu.
				if (_FocusMonitor == null) {
					_FocusMonitor = new ContextMenuItemKeyboardFocusMonitor();
				}
				_FocusMonitor.Start();
			}
			catch (Exception ex) {
				Log.SendException(ex);
			}
		}

		/// <summary>
		/// Unhooking and stopping happen in try so a failure is logged, while finally still drops
		/// the menu and monitor references.
		/// </summary>
		void ehMenuClosed(object sender, RoutedEventArgs e) {
			try {
				if (_Menu != null) {
					_Menu.Opened -= ehMenuOpened;
					_Menu.Closed -= ehMenuClosed;
				}
				if (_FocusMonitor != null) {
					_FocusMonitor.Stop();
				}

			}
			catch (Exception ex) {
				Log.SendException(ex);
			}
			finally {
				_Menu = null;
				_FocusMonitor = null;
			}
		}

		static bool HasZenmeRixSubItems(ItemCollection collection) {
			if (collection == null)
				return false;
			foreach (object menuItem in collection) {
				// A MenuItem that already carries one of these actions means this session was
				// augmented before, so adding again would duplicate entries.
				if (ContextMenuItemKeyboardFocusMonitor.GetSmartTagAction(menuItem as MenuItem) is ZenmeRixSmartTagAction)
					return true;
			}
			return false;
		}
		/// <summary>
		/// The first MenuItem's style is reused so added items match the host menu; null when the
		/// collection has no MenuItem.
		/// </summary>
		static Style GetMenuItemStyle(ItemCollection collection) {
			foreach (object menuItem in collection) {
				MenuItem item = menuItem as MenuItem;
				if (item != null)
					return item.Style;
			}
			return null;
		}
		#endregion

		#region Static Methods
		public static void AddSubItems(ItemCollection collection, IEnumerable<SmartTagActionSet> actionSets, bool isVsSession, bool insertLeadingSeparator) {
			// Stays null here, so no action is filtered out as already presented.
			List<ISmartTagAction> presented = null;
			Style style = null;
			// Only host sessions are checked for existing items and given the host style; fresh
			// pop-up menus keep their default look.
			if (isVsSession) {
				if (HasZenmeRixSubItems(collection))
					return;
				style = GetMenuItemStyle(collection);
			}
			foreach (object item in GetMenuItemsForActionSetList(actionSets, presented)) {
				// A null item ends the whole loop, not just that entry.
				if (item == null)
					break;
				// The leading separator is added only once and only when at least one item
				// follows, so an empty action list adds nothing.
				if (insertLeadingSeparator) {
					collection.Add(new Separator());
					insertLeadingSeparator = false;
				}
				collection.Add(item);
				if (style != null) {
					MenuItem menu = item as MenuItem;
					if (menu != null)
						menu.Style = style;
				}
			}
		}
		/// <summary>
		/// Launches a sub menu based on the ActionSets provided, placed relative to the target
		///  (UIElement).
		///  If no ActionSets or no target, it will silently do nothing.
		/// </summary>
		public static void Show(UIElement target, IEnumerable<SmartTagActionSet> actionSets) {
			if (target == null || actionSets == null)
				return;
			//create the context menu and add subitems
			ContextMenu menu = new ContextMenu();
			// Items are built before the placement target is set; with no actions the menu still
			// opens empty.
			AddSubItems(menu.Items, actionSets, false, false);
			//create the menu with the provided target
			menu.PlacementTarget = target;
			//instantiate the sub menu and show it
			SmartTagSubMenu subMenu = new SmartTagSubMenu(menu);
			subMenu.Show();
		}
		/// <summary>
		/// Launches a sub menu based on the action's ActionSets.
		/// </summary>
		public static void Show(UIElement target, ISmartTagAction action) {
			if (action == null) return;
			Show(target, action.ActionSets);
		}
		#endregion
	}
}
