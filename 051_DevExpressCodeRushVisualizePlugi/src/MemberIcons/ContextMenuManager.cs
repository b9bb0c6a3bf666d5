/*
 * Builds and shows a popup menu from context menu items that MEF imports, and runs the chosen item
 * inside one undo unit. Show clears any earlier menu and keeps only the imported items that are
 * available for the context, sorted by position. It turns each item into bar items, stores the
 * context and target, and opens the popup on the target. A click reaches ehButtonItemClick through
 * the button's Tag, and that handler reads the shared ActiveContext. When the menu closes,
 * ehMenuClosed walks the items and drops those Tags and handlers.
 */
using System;
using System.Linq;
using System.Windows;
using DevExpress.CodeRush.VisualizePlugins.MemberIcons;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using DevExpress.Xpf.Bars;
using DevExpress.Utils;
using DevExpress.CodeRush.Foundation.ContextMenu;
using System.ComponentModel.Composition;
using DevExpress.CodeRush.Wpf;
using DevExpress.CodeRush.Platform.Diagnostics;
using System.Collections.Generic;
using DevExpress.CodeRush.Wpf.Controls;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.Foundation.Actions;

namespace DevExpress.CodeRush.VisualizePlugins.MemberIcons {
    [Export(typeof(IContextMenuManager))]
    class ContextMenuManager : IContextMenuManager {
        /// <summary>
        /// Backing field for the menu that is showing. It is exposed as a PopupMenu and, through
        /// the explicit interface member, as a Popup. Hide resets it to null.
        /// </summary>
        private PopupMenu activeMenu = null;
        System.Windows.Controls.Primitives.Popup IContextMenuManager.ActiveMenu => activeMenu;

        public PopupMenu ActiveMenu => activeMenu;
        public UIElement ActiveTarget { get; private set; }
        public IMenuContext ActiveContext { get; private set; }

        /// <summary>
        /// Filled by composition. Show returns without a menu while this is null.
        /// </summary>
        [ImportMany]
        public IEnumerable<IContextMenuItem> ContextItems { get; set; }

        [Import]
        public IControlFactoryService ControlFactory { get; set; }

        async void ehButtonItemClick(Object sender, RoutedEventArgs e) {
            try {
                if (!(sender is BarButtonItem button))
                    return;

                if (!(button.Tag is IContextMenuItem item))
                    return;

                // With no active document the buffer is null, so no undo unit is opened, but
                // Execute still runs.
                var buffer = ActiveContext.ActiveDocument?.TextBuffer;

                // A parent undo named after the item groups every edit that Execute makes into one
                // undo step. The finally block closes it even when Execute throws.
                var parentUndo = buffer?.OpenParentUndo(item.DisplayName);

                try {
                    // ConfigureAwait(true) keeps the finally block on the UI thread, where the
                    // text buffer is accessed.
                    await item.Execute(ActiveContext).ConfigureAwait(continueOnCapturedContext: true);
                } finally {
                    buffer?.CloseParentUndo(parentUndo);
                }
            } catch (Exception ex) {
                // Exceptions are logged, not rethrown, because an async void handler has no caller
                // to observe them.
                Log.SendException(ex);
            }
        }

        void ehMenuClosed(Object sender, EventArgs e) {
            try {
                if (!(sender is ThemedPopupMenu menu))
                    return;

                // Removes Tags and click handlers from every button, recursing into submenus. The
                // Active properties keep their values until Hide runs.
                Unsubscribe(menu.Items);
            } catch (Exception ex) {
                Log.SendException(ex);
            }
        }

        private async System.Threading.Tasks.Task<IEnumerable<IContextMenuItem>> GetAvailableItems(IEnumerable<IContextMenuItem> contextItems, IMenuContext context) {
            var memberIconContext = context as MemberIconMenuContext;
            // Only a MemberIconMenuContext with accessibility info yields items. Any other context
            // gives an empty list, and Show then opens no menu.
            if (memberIconContext?.AccessibilityContext?.AccessibilityInfo == null)
                return Enumerable.Empty<IContextMenuItem>();

            List<IContextMenuItem> result = new List<IContextMenuItem>();
            foreach (IContextMenuItem item in contextItems) {
                // Each item's IsAvailable is awaited in turn, in import order.
                if (await item.IsAvailable(memberIconContext).ConfigureAwait(continueOnCapturedContext: false))
                    result.Add(item);
            }

            // Sorts by ascending Position. List.Sort is not stable, so items with equal Position
            // may come out in either order.
            result.Sort((x, y) => x.Position.CompareTo(y.Position));

            return result;
        }

        /// <summary>
        /// Turns one context item into an optional separator followed by either a submenu or a
        /// button. Show passes isSubItem false because it has already filtered those items. Nested
        /// items are checked here and return null when unavailable, and callers skip null.
        /// </summary>
        private async System.Threading.Tasks.Task<IEnumerable<IBarItem>> GetMenuItems(IContextMenuItem item, IMenuContext context, Int32 itemIndex, Boolean isSubItem = false) {
            if (isSubItem && !await item.IsAvailable(context).ConfigureAwait(continueOnCapturedContext: false))
                return null;

            var items = new List<IBarItem>();
            // itemIndex is the number of entries already in the target menu, so a separator is
            // never first. For example, the item at index 0 gets none, while a later item with
            // PutSeparatorBefore gets one. Earlier separators count toward the index.
            if ((itemIndex > 0) && item.PutSeparatorBefore)
                items.Add(new BarItemSeparator());

            // An item with a non-empty SubItems becomes a submenu, and its own Execute is never
            // wired to a click. An empty SubItems falls through to a button.
            if (item.SubItems != null && item.SubItems.Any()) {
                var subMenu = new BarSubItem();
                subMenu.Content = item.DisplayName;

                if (item.Image != null)
                    subMenu.Glyph = item.Image;

                subMenu.Tag = item;

                // Passing subMenu.Items.Count applies the separator rule inside each submenu too.
                // Unavailable sub items are dropped.
                foreach (var subItem in item.SubItems) {
                    var bubItems = await GetMenuItems(subItem, context, subMenu.Items.Count, true).ConfigureAwait(continueOnCapturedContext: false);
                    if (bubItems != null) {
                        foreach (IBarItem barItem in bubItems) {
                            subMenu.Items.Add(barItem);
                        }
                    }
                }

                items.Add(subMenu);

                return items;
            }

            var button = new BarButtonItem();
            button.Content = item.DisplayName;

            if (item.Image != null)
                button.Glyph = item.Image;

            // The Tag carries the item to the click handler. Unsubscribe clears it when the menu
            // closes.
            button.Tag = item;
            button.ItemClick += ehButtonItemClick;
            items.Add(button);

            return items;
        }

        void Unsubscribe(CommonBarItemCollection items) {
            if (items == null)
                return;

            foreach (IBarItem item in items) {
                if (item is BarButtonItem button) {
                    button.Tag = null;
                    button.ItemClick -= ehButtonItemClick;
                } else if (item is BarSubItem subItem) {
                    subItem.Tag = null;
                    Unsubscribe(subItem.Items);
                }
            }
        }
        /// <summary>
        /// Closes any open menu and clears the menu, context and target, so the Active properties
        /// are null afterwards.
        /// </summary>
        public void Hide() {
            if (activeMenu != null)
                SingleContextMenu.CloseActiveMenu();

            activeMenu = null;
            ActiveContext = null;
            ActiveTarget = null;
        }

        /// <summary>
        /// Hide runs first, so only one menu is tracked, and each await resumes on the captured
        /// context. ActiveContext is set before any button exists because the click handler reads
        /// it, and Closed is hooked before ShowPopup.
        /// </summary>
        public async void Show(IMenuContext context, UIElement target) {
            Hide();
            if (context == null || ContextItems == null || target == null)
                return;

            IEnumerable<IContextMenuItem> availableItems = await GetAvailableItems(ContextItems, context).ConfigureAwait(true);
            // With nothing available, no menu is created and the state cleared by Hide stays
            // cleared.
            if (!availableItems.Any())
                return;

            ActiveTarget = target;

            activeMenu = ControlFactory.CreatePopupMenu();
            ActiveContext = context;

            foreach (IContextMenuItem item in availableItems) {
                IEnumerable<IBarItem> barItems = await GetMenuItems(item, context, activeMenu.Items.Count, isSubItem: false).ConfigureAwait(true);
                if (barItems != null) {
                    foreach (IBarItem barItem in barItems) {
                        activeMenu.Items.Add(barItem);
                    }
                }
            }

            activeMenu.Closed += ehMenuClosed;

            activeMenu.ShowPopup(target);
        }
    }
}
