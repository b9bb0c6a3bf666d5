/*
 * Builds CodeRush menus from smart tag providers and runs the chosen items. Providers are sorted
 * by MenuOrder, and each one becomes a popup holding its items, a single button, or items placed
 * straight into the target menu. Items are ordered by usage history, and items with sub items
 * become nested popups built recursively. Every control stores a backslash-joined path in both
 * DescriptionText and Tag, which GetItemPath reads back. Popup paths carry a suffix that IsSubMenu
 * detects. Execute records usage in SmartTagHistory before running the item and notifying its
 * provider.
 */
using System;
using System.Collections;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Menus;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;

namespace JalmeVo {
    public sealed class SmartTagUtils {
        /// <summary>
        /// Only popups get this suffix appended to their path, which is how IsSubMenu tells them
        /// apart from buttons.
        /// </summary>
        const string STR_MenuSuffix = " [:MENU:]";

        SmartTagUtils() { }

        /// <summary>
        /// For example, parent "Refactor" and item "Rename" give "Refactor\Rename". A null or empty
        /// parent gives the bare name, and a null item gives an empty string.
        /// </summary>
        static string GetPath(string parentPath, ISmartTagItem item) {
			if (item == null)
				return string.Empty;
            if (parentPath == null || parentPath.Length == 0)
                return item.Name;
            return string.Format("{0}\\{1}", parentPath, item.Name);
        }

        /// <summary>
        /// The path stored on the popup is the given tag plus the suffix, not the full parent path,
        /// so nested popups do not carry their ancestors' names.
        /// </summary>
        static IMenuPopup AddSubMenu(IMenuContainer menu, string caption, string tag) {
            IMenuPopup popup = menu.AddPopup();
            popup.Caption = caption;
            SetItemPath(popup, tag + STR_MenuSuffix);
            return popup;
        }

        /// <summary>
        /// Leaf items become buttons wired to the handler. Items with sub items become click-less
        /// popups whose children are added recursively under the extended path. A null menu or item
        /// adds nothing.
        /// </summary>
        static void AddMenuItem(SmartTagProviderBase smartTag, IMenuContainer menu, ISmartTagItem item, string parentPath, MenuButtonClickEventHandler handler) {
            if (menu == null || item == null)
                return;
            if (!item.HasSubMenuItems) {
                IMenuButton button = menu.AddButton();
                button.Caption = item.Caption;
                SetItemPath(button, GetPath(parentPath, item));
                // An icon and the CaptionAlways style are applied only when a 16x16 bitmap is
                // found; otherwise the button keeps its default look.
                TransparentBitmap bmp = TransparentBitmapHelper.GetAnyBitmap16x16(item.ImageIndex, item.TransparentBitmap);
                if (bmp != null) {
                    button.Style = ButtonStyle.CaptionAlways;
                    button.SetFace(bmp.Bitmap, bmp.MaskBitmap);
                }
                button.Click += handler;
            }
            else {
                IMenuPopup subMenu = AddSubMenu(menu, item.Caption, item.Name);
                ISmartTagItem[] subItems = item.GetSubMenuItems();
                AddMenuItems(smartTag, subMenu, subItems, GetPath(parentPath, item), handler);
            }
        }

        static void AddMenuItems(SmartTagProviderBase smartTag, IMenuContainer menu, ISmartTagItem[] items, string parentPath, MenuButtonClickEventHandler clickHandler) {
            if (menu == null || items == null || items.Length == 0)
                return;
            for (int i = 0; i < items.Length; i++) {
                AddMenuItem(smartTag, menu, items[i], parentPath, clickHandler);
            }
        }

        /// <summary>
        /// Gives three shapes. With both flags set, a popup named after the provider holds its
        /// items and the popup is returned. With addProviders set and addSubItems cleared, a single
        /// "Name..." button is returned and no items are added. With addProviders cleared, items go
        /// straight into menu and null is returned.
        /// </summary>
        static IMenuControl AddMenuItem(IMenuContainer menu, SmartTagProviderBase provider, bool addProviders, bool addSubItems, MenuButtonClickEventHandler clickHandler) {
            if (menu == null || provider == null)
                return null;
            string providerName = provider.ProviderName;
            IMenuContainer tmpMenu = menu;
            IMenuPopup popup = null;
            if (addProviders) {
                if (addSubItems) {
                    popup = AddSubMenu(menu, providerName, providerName);
                    // The popup's bar gets a letters-only name with a "Dx" prefix, built by
                    // GetBarName.
                    popup.Bar.Name = GetBarName(providerName);
                    tmpMenu = popup;
                }
                else {
                    IMenuButton button = menu.AddButton();
                    button.Caption = providerName + "...";
                    SetItemPath(button, providerName);
                    TransparentBitmap bmp = TransparentBitmapHelper.GetAnyBitmap16x16(provider.ImageIndex, provider.TransparentBitmap);
                    if (bmp != null) {
                        button.Style = ButtonStyle.CaptionAlways;
                        button.SetFace(bmp.Bitmap, bmp.MaskBitmap);
                    }
                    button.Click += clickHandler;
                    return button;
                }
            }
            // The provider's items are reordered by usage history before they are added.
            ISmartTagItem[] items = GetItems(provider);
            AddMenuItems(provider, tmpMenu, items, providerName, clickHandler);
            return popup;
        }

        /// <summary>
        /// Each property is set in its own try block, so a failure on DescriptionText still lets
        /// Tag be set, and every exception is swallowed.
        /// </summary>
        internal static void SetItemPath(IMenuControl control, string path) {
            try { control.DescriptionText = path; }
            catch { }
            try { control.Tag = path; }
            catch { }
        }

        /// <summary>
        /// DescriptionText is read first and Tag is used only when it is null or empty. An
        /// exception on either read yields null.
        /// </summary>
        internal static string GetItemPath(IMenuControl control) {
            if (control == null)
                return null;
            string path = null;
            try { path = control.DescriptionText; }
            catch { path = null; }
            try {
                if (string.IsNullOrEmpty(path))
                    path = control.Tag;
            }
            catch { path = null; }
            return path;
        }

        /// <summary>
        /// Both the provider-level controls and their sub items are added by default.
        /// </summary>
        public static IMenuControl[] AddMenuItems(IMenuContainer menu, SmartTagProviderBase[] providers, MenuButtonClickEventHandler clickHandler) {
            return AddMenuItems(menu, providers, true, clickHandler);
        }

        public static IMenuControl[] AddMenuItems(IMenuContainer menu, SmartTagProviderBase[] providers, bool addProviders, MenuButtonClickEventHandler clickHandler) {
            return AddMenuItems(menu, providers, addProviders, true, clickHandler);
        }

        /// <summary>
        /// Returns only the controls created at the top level. The null that comes back when
        /// addProviders is false is filtered out, so the array is empty in that mode.
        /// </summary>
        public static IMenuControl[] AddMenuItems(IMenuContainer menu, SmartTagProviderBase[] providers, bool addProviders, bool addSubItems, MenuButtonClickEventHandler clickHandler) {
            if (menu == null || providers == null || providers.Length == 0)
                return new IMenuControl[0];
            // Sorting reorders the caller's array in place.
            Sort(providers);
            ArrayList list = new ArrayList();
            foreach (SmartTagProviderBase provider in providers) {
                IMenuControl item = AddMenuItem(menu, provider, addProviders, addSubItems, clickHandler);
                if (item != null && item != menu)
                    list.Add(item);
            }
            return (IMenuControl[])list.ToArray(typeof(IMenuControl));
        }

        /// <summary>
        /// Keeps only letters and prefixes "Dx" unless it is already there. For example, "My Tag 2"
        /// gives "MyTag" and then "DxMyTag", while "DxFoo" stays "DxFoo". A null tag gives an empty
        /// string.
        /// </summary>
        public static string GetBarName(string tag) {
            string name = string.Empty;
            if (tag == null)
                return name;
            foreach (char ch in tag) {
                if (Char.IsLetter(ch))
                    name += ch.ToString();
            }
            if (name.StartsWith("Dx"))
                return name;
            return "Dx" + name;
        }

		/// <summary>
		/// Returns false for null text or text lacking the popup suffix.
		/// </summary>
		public static bool IsSubMenu(string text) {
            return !(text == null || text.IndexOf(STR_MenuSuffix) < 0);
        }

        /// <summary>
        /// Walks backwards because Delete removes the control from the container. Nested containers
        /// are emptied before they are deleted.
        /// </summary>
        public static void CleanUpMenuItems(IMenuContainer menu) {
            if (menu == null)
                return;
            for (int i = menu.Count - 1; i >= 0; i--) {
                IMenuControl item = menu[i];
                if (item is IMenuContainer)
                    CleanUpMenuItems((IMenuContainer)item);
                item.Delete();
            }
        }

        public static void Execute(ISmartTagItem item) {
            if (item == null)
                return;
            ISmartTagItem itemToTrack;
            // For a SubMenuItem, history is recorded against the item exposed by its Provider
            // property, not the sub item itself.
            SubMenuItem subItem = item as SubMenuItem;
            if (subItem != null)
                itemToTrack = subItem.Provider;
            else
                itemToTrack = item;

            SmartTagHistory.Instance.Track(itemToTrack);
            // Steps run in a fixed order: history is tracked first, then the item runs, then its
            // provider is notified.
            item.Execute();

            SmartTagProviderBase provider = item.Provider;
            if (provider != null)
                provider.OnItemExecute(item);
        }

        /// <summary>
        /// Returns an empty array for a null provider; otherwise the provider's items in
        /// SmartTagHistory order.
        /// </summary>
        public static ISmartTagItem[] GetItems(SmartTagProviderBase provider) {
            if (provider == null)
                return new ISmartTagItem[0];
            ISmartTagItem[] items = provider.GetItems();
            return SmartTagHistory.Instance.Sort(provider, items);
        }

        /// <summary>
        /// Unlike GetItems, this skips the history sort and lets SmartTagHistory.FindLastItem
        /// search the raw item list.
        /// </summary>
        public static ISmartTagItem GetLastItem(SmartTagProviderBase provider) {
            if (provider == null)
                return null;
            return GetLastItem(provider.GetItems());
        }

        public static ISmartTagItem GetLastItem(ISmartTagItem[] items) {
            if (items == null)
                return null;
            return SmartTagHistory.Instance.FindLastItem(items);
        }

        /// <summary>
        /// Array.Sort is not stable, so providers with equal MenuOrder may appear in any order. A
        /// null element would throw inside the comparison.
        /// </summary>
        public static void Sort(SmartTagProviderBase[] providers) {
            Array.Sort(providers, delegate(SmartTagProviderBase x, SmartTagProviderBase y) {
                return Comparer.Default.Compare(x.MenuOrder, y.MenuOrder);
            });
        }
    }
}
