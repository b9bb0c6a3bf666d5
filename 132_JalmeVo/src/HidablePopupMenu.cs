/*
 * Owner-draws a popup menu and its submenus with colours from each item's smart-tag provider, and
 * can hide and show the menu windows on request. Each time the menu pops up it attaches paint
 * handlers to the menu control, and to each submenu control as that submenu opens. Those handlers
 * call DrawItemLink for every link, which works out the link's state (title, active, first or last
 * visible, has children) and then paints the background, borders, selection, text, icon and arrow
 * in that order. Highlight changes redraw only the title links, comparing against the title
 * caption recorded at the last paint. Closing the menu clears the recorded submenu control and
 * title caption.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.UserControls;
using DevExpress.CodeRush.VSCore;
using DevExpress.ZenmeRix.Controls.XtraBars;
using DevExpress.ZenmeRix.Controls.XtraBars.Controls;
using DevExpress.ZenmeRix.Controls.XtraBars.Forms;
using PopupMenu = DevExpress.ZenmeRix.Controls.XtraBars.PopupMenu;

namespace JalmeVo
{
    class HidablePopupMenu : PopupMenu
    {
        /// <summary>
        /// Shared by every instance and overwritten by Initialize from the environment font, so the
        /// last menu created sets the font used by all of them.
        /// </summary>
        public static string MenuFontName = "Arial";
        public static float MenuItemTextFontSize = 8.5f;
        public static float MenuTitleTextFontSize = 11;

        public const string STR_RefactorTitleCaption = "Refactor!";
        public const string STR_NavigateTitleCaption = "Navigate!";
        public const string STR_CodeTitleCaption = "Code!";

        private const string MenuDefaultFontName = "Arial";
        private const int INT_BorderLeftSideWidth = 2;
        private const int INT_BorderRightSideWidth = 2;
        private const int INT_IconWidth = 16;

        /// <summary>
        /// Caption of the title link last painted as active; UpdateTitles compares against it to
        /// skip redrawing titles, and CloseUp resets it to null.
        /// </summary>
        private string _ActiveTitleCaption;
        /// <summary>
        /// Submenu control from the most recent submenu popup; MakeOpaque and MakeTransparent
        /// toggle its form along with the main one.
        /// </summary>
        private CustomPopupBarControl _SubMenuControl;
        /// <summary>
        /// Recomputed before each paint pass; when true, item text shifts 4 pixels right to clear
        /// the icon column.
        /// </summary>
        private bool _MenuHasIcons;
        /// <summary>
        /// Set by UpdateOffsets after its first measurement; this class never clears it, so offsets
        /// are measured once per instance.
        /// </summary>
        private bool _DimensionsAreInitialized;
        private StringFormat _StringFormat;

        /// <summary>
        /// Horizontal offsets are fixed; the vertical offsets are recomputed by UpdateOffsets from
        /// measured text heights.
        /// </summary>
        private int INT_MenuItemTextOffsetX = 18;
        private int INT_MenuItemTextOffsetY = 3;
        private int INT_MenuTitleTextOffsetX = 4;
        private int INT_MenuTitleTextOffsetY = 3;

        public HidablePopupMenu()
            : base()
        {
            Initialize();
        }

        public HidablePopupMenu(IContainer container)
            : base(container)
        {
            Initialize();
        }

        /// <summary>
        /// Both constructors call this, so each menu re-reads the font and subscribes to its own
        /// Popup and CloseUp events.
        /// </summary>
        private void Initialize()
        {
            // Any failure reading the environment font is swallowed and the current static font
            // values stay in effect.
            try
            {
                FontAndColorCategory environmentFontCategory = CodeRush.VSSettings.EnvironmentFontCategory;
                if (environmentFontCategory != null)
                {
                    MenuFontName = environmentFontCategory.FontName;
                    MenuItemTextFontSize = environmentFontCategory.FontSize;
                    // Title size is 1.3 times the item size, cut to a whole number: a 9 point item
                    // font gives 11.7, stored as 11.
                    MenuTitleTextFontSize = (int)(MenuItemTextFontSize * 1.3);
                }
            }
            catch { }
            // NoWrap keeps each caption on one line and NoClip lets it run past the layout
            // rectangle; with Center line alignment the text sits in the vertical middle of the
            // link.
            _StringFormat = new StringFormat(StringFormatFlags.NoWrap | StringFormatFlags.NoClip);
            _StringFormat.Alignment = StringAlignment.Near;
            _StringFormat.LineAlignment = StringAlignment.Center;
            _ActiveTitleCaption = null;
            this.Popup += new EventHandler(HidablePopupMenu_Popup);
            this.CloseUp += new EventHandler(HidablePopupMenu_CloseUp);
        }

        /// <summary>
        /// Linear search of the view info's link entries; returns null when the link has no entry.
        /// </summary>
        private DevExpress.ZenmeRix.Controls.XtraBars.ViewInfo.SubMenuLinkInfo GetSubMenuLinkInfo(BarItemLink link, DevExpress.ZenmeRix.Controls.XtraBars.ViewInfo.CustomSubMenuBarControlViewInfo viewInfo)
        {
            foreach (DevExpress.ZenmeRix.Controls.XtraBars.ViewInfo.SubMenuLinkInfo info in viewInfo.BarLinksViewInfo)
            {
                if (info.LinkInfo.Link == link)
                    return info;
            }
            return null;
        }

        /// <summary>
        /// Paints a separator strip as a plain non-title row, then a one-pixel line across its
        /// vertical middle from 20 pixels in, just past the 4-to-20 icon column, to 6 pixels short
        /// of the right edge.
        /// </summary>
        private void DrawSubMenuSeparator(Graphics g, SmartTagPopupMenuColors colors, Rectangle rect)
        {
            DrawBackground(g, rect, colors, false, false);
            DrawBorder(g, rect, colors, false, false, false);
            using (Brush brush = new SolidBrush(colors.BorderTopColor))
            {
                using (Pen pen = new Pen(brush))
                {
                    int yPosition = (rect.Bottom + rect.Top) / 2;
                    Point p1 = new Point(rect.Left + 20, yPosition);
                    Point p2 = new Point(rect.Right - 6, yPosition);
                    g.DrawLine(pen, p1, p2);
                }
            }
        }

        /// <summary>
        /// Finds the link's entry in its bar control's submenu view info and draws every extra
        /// rectangle of type Separator; it returns quietly when the control, view info, entry or
        /// rectangles are missing.
        /// </summary>
        private void DrawExtRectangles(Graphics g, SmartTagPopupMenuColors colors, BarItemLink link)
        {
            CustomControl control = link.BarControl;
            DevExpress.ZenmeRix.Controls.XtraBars.ViewInfo.CustomSubMenuBarControlViewInfo viewInfo = control == null ? null : control.ViewInfo as DevExpress.ZenmeRix.Controls.XtraBars.ViewInfo.CustomSubMenuBarControlViewInfo;
            if (viewInfo == null)
                return;
            DevExpress.ZenmeRix.Controls.XtraBars.ViewInfo.SubMenuLinkInfo info = GetSubMenuLinkInfo(link, viewInfo);
            DevExpress.ZenmeRix.Controls.XtraBars.ViewInfo.BarLinkRectangles rects = info != null && info.LinkInfo != null ? info.LinkInfo.Rects : null;
            if (rects == null || rects.ExtRectangles == null)
                return;
            foreach (DevExpress.ZenmeRix.Controls.XtraBars.ViewInfo.RectInfo ri in rects.ExtRectangles)
            {
                if (ri.Type == DevExpress.ZenmeRix.Controls.XtraBars.ViewInfo.RectInfoType.Separator)
                    DrawSubMenuSeparator(g, colors, ri.Rect);
            }
        }

        /// <summary>
        /// Title links take the active or normal title colour; all other links take the plain
        /// background colour.
        /// </summary>
        private void DrawBackground(Graphics g, Rectangle bounds, SmartTagPopupMenuColors colors, bool isTitleLink, bool isActiveTitleLink)
        {
            using (Brush brush = new SolidBrush(isTitleLink ? (isActiveTitleLink ? colors.TitleActiveBackgroundColor : colors.TitleBackgroundColor) : (colors.BackgroundColor)))
                g.FillRectangle(brush, bounds);
        }

        /// <summary>
        /// Two-pixel borders on both sides: Rectangle.Right is exclusive, so the outer lines sit at
        /// Left and Right-1 and the inner lines at Left+1 and Right-2.
        /// </summary>
        private void DrawBorder(Graphics g, Rectangle bounds, SmartTagPopupMenuColors colors, bool isTitleLink, bool isLastLink, bool isTopLink)
        {
            int borderLeft = bounds.Left;
            int borderRight = bounds.Right;
            int borderTop = bounds.Top;
            int borderBottom = bounds.Bottom;
            using (Pen rightOuterBorderPen = new Pen(colors.BorderRightOuterColor))
            {
                using (Pen rightInnerBorderPen = new Pen(colors.BorderRightInnerColor))
                {
                    using (Pen leftOuterBorderPen = new Pen(colors.BorderLeftOuterColor))
                    {
                        using (Pen leftInnerBorderPen = new Pen(colors.BorderLeftInnerColor))
                        {
                            g.DrawLine(leftOuterBorderPen, borderLeft, borderTop, borderLeft, borderBottom);
                            g.DrawLine(leftInnerBorderPen, borderLeft + 1, borderTop, borderLeft + 1, borderBottom);
                            g.DrawLine(rightOuterBorderPen, borderRight - 1, borderTop, borderRight - 1, borderBottom);
                            g.DrawLine(rightInnerBorderPen, borderRight - 2, borderTop, borderRight - 2, borderBottom);

                            // A title gets a top line and an inset bottom line; the first visible
                            // non-title link instead closes the menu's top edge with the two
                            // right-side colours.
                            if (isTitleLink)
                            {
                                using (Pen topBorderPen = new Pen(colors.BorderTopColor))
                                {
                                    using (Pen bottomBorderPen = new Pen(colors.BorderBottomColor))
                                    {
                                        g.DrawLine(topBorderPen, borderLeft, borderTop, borderRight - 2, borderTop);
                                        g.DrawLine(bottomBorderPen, borderLeft + 2, borderBottom - 1, borderRight - 3, borderBottom - 1);
                                    }
                                }
                            }
                            else
                                if (isTopLink)
                                {
                                    g.DrawLine(rightOuterBorderPen, borderLeft, borderTop, borderRight - 1, borderTop);
                                    g.DrawLine(rightInnerBorderPen, borderLeft + 1, borderTop + 1, borderRight - 2, borderTop + 1);
                                }
                            // The last visible link closes the bottom edge, whether or not it is a
                            // title.
                            if (isLastLink)
                            {
                                g.DrawLine(rightOuterBorderPen, borderLeft, borderBottom - 1, borderRight - 1, borderBottom - 1);
                                g.DrawLine(rightInnerBorderPen, borderLeft + 1, borderBottom - 2, borderRight - 2, borderBottom - 2);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only non-title links that are active get a highlight.
        /// </summary>
        private void DrawSelection(Graphics g, Rectangle bounds, SmartTagPopupMenuColors colors, bool isTitleLink, bool isActive, bool isTopLink)
        {
            if (!isActive)
                return;
            if (isTitleLink)
                return;
            using (Brush brush = new SolidBrush(colors.SelectedBackgroundColor))
            {
                // The fill is inset 2 pixels from each side so the side borders stay visible.
                Rectangle rect = bounds;
                rect.X += 2;
                rect.Width -= 4;
                g.FillRectangle(brush, rect);
            }
            using (Pen pen = new Pen(colors.SelectedBorderColor))
            {
                // DrawRectangle covers one pixel more than its width and height, so the outline
                // drops 5 from the width and 1 from the height to end inside the filled area.
                Rectangle rect = bounds;
                rect.X += 2;
                rect.Width -= 5;
                rect.Height -= 1;
                g.DrawRectangle(pen, rect);
            }
        }

        /// <summary>
        /// Draws a right-pointing arrow for links with children from three vertical lines that are
        /// 7, 5 and 3 pixels tall, each one pixel right and one lower than the last.
        /// </summary>
        private void DrawSubItemChar(Graphics g, Rectangle linkBounds, SmartTagPopupMenuColors colors, bool hasSubItems)
        {
            if (!hasSubItems)
                return;
            int charHeight = 7;
            int charLeft = linkBounds.Right - 12;
            // Centres the 7-pixel arrow, raised one pixel: for a 20-pixel-high link at Y, 20/2 -
            // 7/2 - 1 gives Y+6, so the arrow spans Y+6 to Y+12.
            int charY = linkBounds.Y + (linkBounds.Height) / 2 - (charHeight) / 2 - 1;
            using (Pen pen = new Pen(colors.SelectedBorderColor))
            {
                for (int i = 0; i < 3; i++)
                {
                    Point p1 = new Point(charLeft + i, charY);
                    Point p2 = new Point(charLeft + i, charY + charHeight - 1);
                    g.DrawLine(pen, p1, p2);
                    charY++;
                    charHeight -= 2;
                }
                // After the loop charY is the arrow's middle row; this line runs from the base to
                // one pixel past the last column, making the tip.
                g.DrawLine(pen, new Point(charLeft, charY), new Point(charLeft + 3, charY));
            }
        }

        private void DrawText(Graphics g, Rectangle bounds, string displayCaption, SmartTagPopupMenuColors colors,
            bool isTitleLink, bool isActiveTitleLink, bool isActive)
        {
            float textSize = isTitleLink ? MenuTitleTextFontSize : MenuItemTextFontSize;
            FontStyle fontStyle = isTitleLink ? FontStyle.Bold : FontStyle.Regular;
            Color textColor = isTitleLink ? (isActiveTitleLink ? colors.TitleActiveTextColor : colors.TitleTextColor) : (isActive ? colors.SelectedTextColor : colors.TextColor);
            // Titles start 4 pixels in; items start 18 pixels in, or 22 when the menu has icons,
            // leaving room for a 16-pixel icon drawn at 4.
            int textOffsetX = isTitleLink ? INT_MenuTitleTextOffsetX : INT_MenuItemTextOffsetX + (_MenuHasIcons ? 4 : 0);
            Rectangle formattedTextMask = new Rectangle(bounds.X + textOffsetX, bounds.Y, bounds.Width - textOffsetX, bounds.Height);
            using (Font font = new Font(MenuFontName, textSize, fontStyle))
            {
                using (Brush brush = new SolidBrush(textColor))
                {
                    g.DrawString(displayCaption, font, brush, formattedTextMask, _StringFormat);
                }
            }
        }

        /// <summary>
        /// Draws the item's bitmap only if the tag is a smart-tag item with a non-empty bitmap.
        /// </summary>
        private void DrawImage(Graphics g, Rectangle bounds, ISmartTagItem item)
        {
            if (item == null)
                return;
            TransparentBitmap transparentBitmap = item.TransparentBitmap;
            if (transparentBitmap == null)
                return;
            if (transparentBitmap.IsEmptyBitmap)
                return;
            // A clone is made transparent and disposed afterwards, so the item's own bitmap is
            // left unchanged.
            Bitmap bitmap = (Bitmap)transparentBitmap.Bitmap.Clone();
            if (bitmap == null)
                return;
            bitmap.MakeTransparent(transparentBitmap.TransparentColor);
            int imageLeft = 4;
            // Centres a 16-pixel icon vertically, less one pixel: a 22-pixel row gives (22-16)/2-1
            // = 2.
            int imageTop = (bounds.Height - INT_IconWidth) / 2 - 1;
            g.DrawImage(bitmap, bounds.X + imageLeft, bounds.Y + imageTop);
            bitmap.Dispose();
        }

        /// <summary>
        /// Works out every state flag first, then paints in layers; the order matters because each
        /// later step draws over the earlier ones.
        /// </summary>
        private void DrawItemLink(Graphics g, BarItemLink link, bool isSubMenu)
        {
            if (g == null || link == null)
                return;
            // A link with no owner item belongs to the top-level menu rather than to a submenu.
            bool isMainMenu = link.OwnerItem == null;
            bool isTopLink = IsTopVisibleLink(link);
            bool isActive = IsActiveLink(link, isMainMenu);
            bool isTitleLink = IsTitleLink(link);
            bool isLastLink = IsLastVisibleLink(link);
            bool subItemsPresent = link is BarSubItemLink;
            bool isActiveTitleLink = IsActiveTitleLink(link, isTitleLink, isMainMenu);
            Rectangle userBounds = link.Bounds;
            SmartTagPopupMenuColors colors = GetPopupMenuColors(link);
            // Links that resolve no colours or have empty bounds are not painted at all.
            if (colors == null || userBounds.IsEmpty)
                return;
            // Records which title was painted active so UpdateTitles can tell when the active
            // section has changed.
            if (isTitleLink && isActiveTitleLink)
                _ActiveTitleCaption = link.DisplayCaption;
            DrawExtRectangles(g, colors, link);
            DrawBackground(g, userBounds, colors, isTitleLink, isActiveTitleLink);
            DrawBorder(g, userBounds, colors, isTitleLink, isLastLink, isTopLink);
            DrawSelection(g, userBounds, colors, isTitleLink, isActive, isTopLink);
            DrawText(g, userBounds, link.DisplayCaption, colors, isTitleLink, isActiveTitleLink, isActive);
            DrawImage(g, userBounds, link.Item.Tag as ISmartTagItem);
            DrawSubItemChar(g, userBounds, colors, subItemsPresent);
        }

        private bool IsActiveLink(BarItemLink link)
        {
            return IsActiveLink(link, false);
        }

        /// <summary>
        /// A link is active when it is the highlighted link, or, in the main menu, when it is a
        /// non-title link whose submenu is open while the highlight is inside a submenu, so the
        /// parent stays highlighted.
        /// </summary>
        private bool IsActiveLink(BarItemLink link, bool isMainMenu)
        {
            if (link == null)
                return false;
            BarItemLink highlightedLink = Manager.HighlightedLink;
            if (highlightedLink == null)
                return false;
            if (highlightedLink == link)
                return true;
            if (isMainMenu && (highlightedLink.OwnerItem is BarSubItem) && !IsTitleLink(link) && (link is BarSubItemLink) && ((BarSubItemLink)link).Opened)
                return true;
            return false;
        }

        /// <summary>
        /// A title is active when the active link comes at or after it with no other title in
        /// between, meaning the active link is inside this title's section.
        /// </summary>
        private bool IsActiveTitleLink(BarItemLink link, bool isTitleLink, bool isMainMenu)
        {
            if (link == null)
                return false;
            if (!isTitleLink)
                return false;
            BarItemLink activeLink = GetActiveLink(isMainMenu);
            if (activeLink == null || activeLink.Links == null)
                return false;
            // Both indices come from the links' own collections, on the assumption that the title
            // and active link share one list.
            int linkIndex = link.Links.IndexOf(link);
            int linkIndexHighlighted = activeLink.Links.IndexOf(activeLink);
            // Example: title at 0 and active link at 3 with no title at 1 or 2 gives true; a title
            // at 2 would make the title at 0 inactive.
            if (linkIndexHighlighted < linkIndex)
                return false;
            for (int i = linkIndex + 1; i < linkIndexHighlighted; i++)
            {
                if (IsTitleLink(link.Links[i]))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Scans backwards for the last link whose item is always visible; returns true only if
        /// this link is that one, and false when none is visible.
        /// </summary>
        private bool IsLastVisibleLink(BarItemLink link)
        {
            if (link == null || link.Links == null)
                return false;
            BarItemLinkReadOnlyCollection links = link.Links;
            int lastVisibleLinkIndex = -1;
            for (int i = links.Count - 1; i >= 0; i--)
            {
                if (links[i] == null)
                    continue;
                if (links[i].Item == null)
                    continue;
                if (links[i].Item.Visibility != BarItemVisibility.Always)
                    continue;
                lastVisibleLinkIndex = i;
                break;
            }
            return (links.IndexOf(link) == lastVisibleLinkIndex);
        }

        /// <summary>
        /// Title links are recognised by an item tag that is a smart-tag provider, not by position.
        /// </summary>
        private bool IsTitleLink(BarItemLink link)
        {
            if (link == null)
                return false;
            BarItem item = link.Item;
            if (item == null)
                return false;
            object tag = item.Tag;
            if (tag == null)
                return false;
            return (tag is SmartTagProviderBase);
        }

        /// <summary>
        /// Same rule as IsLastVisibleLink, scanning forwards for the first always-visible link.
        /// </summary>
        private bool IsTopVisibleLink(BarItemLink link)
        {
            if (link == null || link.Links == null)
                return false;
            BarItemLinkReadOnlyCollection links = link.Links;
            int firstVisibleLinkIndex = -1;
            for (int i = 0; i < links.Count; i++)
            {
                if (links[i] == null)
                    continue;
                if (links[i].Item == null)
                    continue;
                if (links[i].Item.Visibility != BarItemVisibility.Always)
                    continue;
                firstVisibleLinkIndex = i;
                break;
            }
            return (links.IndexOf(link) == firstVisibleLinkIndex);
        }

        /// <summary>
        /// Returns the highlighted link when it is in the top-level menu; when it is in a submenu
        /// and main-menu context is asked for, it returns the first link of the submenu's owner
        /// item, and otherwise null.
        /// </summary>
        private BarItemLink GetActiveLink(bool isMainMenu)
        {
            BarItemLink highlightedLink = Manager.HighlightedLink;
            if (highlightedLink == null)
                return null;
            if (highlightedLink.OwnerItem == null)
                return highlightedLink;
            if (isMainMenu && highlightedLink.OwnerItem is BarSubItem)
                return highlightedLink.OwnerItem.Links[0];
            return null;
        }

        /// <summary>
        /// Walks back from the highlighted link to the nearest title link above it; null if the
        /// link is not in its collection or no title precedes it.
        /// </summary>
        private BarItemLink GetActiveTitleLink(BarItemLink highlightedLink)
        {
            if (highlightedLink == null || highlightedLink.Links == null)
                return null;
            int linkIndex = highlightedLink.Links.IndexOf(highlightedLink);
            if (linkIndex < 0)
                return null;
            for (int i = linkIndex - 1; i >= 0; i--)
            {
                BarItemLink link = highlightedLink.Links[i];
                if (IsTitleLink(link))
                    return link;
            }
            return null;
        }

        /// <summary>
        /// Resolves the provider from the item tag, which may be a provider itself, a submenu item
        /// with a provider, or a smart-tag item.
        /// </summary>
        private SmartTagPopupMenuColors GetPopupMenuColors(BarItemLink link)
        {
            if (link == null)
                return null;
            BarItem item = link.Item;
            if (item == null)
                return null;
            object tag = item.Tag;
            if (tag == null)
                return null;
            SmartTagProviderBase providerBase = null;
            if (tag is SmartTagProviderBase)
                providerBase = (SmartTagProviderBase)tag;
            else if (tag is DevExpress.Refactor.Core.SubMenuItem && ((DevExpress.Refactor.Core.SubMenuItem)tag).Provider != null)
                providerBase = ((DevExpress.Refactor.Core.SubMenuItem)tag).Provider.SmartTagProvider;
            else if (tag is ISmartTagItem)
                providerBase = ((ISmartTagItem)tag).Provider;
            // With no provider, it falls back to the colours of the active main-menu link;
            // recursion goes at most one level, because a second miss resolves to the same link
            // and returns null.
            if (providerBase == null)
            {
                BarItemLink mainMenuLink = GetActiveLink(true);
                if (mainMenuLink != link)
                    return GetPopupMenuColors(mainMenuLink);
                else
                    return null;
            }
            return providerBase.GetItemColors();
        }

        /// <summary>
        /// Returns true as soon as any link's tag is a smart-tag item with a non-empty bitmap.
        /// </summary>
        private bool MenuHasIcons(BarItemLinkCollection links)
        {
            if (links == null)
                return false;
            foreach (BarItemLink link in links)
            {
                ISmartTagItem item = link.Item.Tag as ISmartTagItem;
                if (item != null)
                {
                    TransparentBitmap transparentBitmap = item.TransparentBitmap;
                    if (transparentBitmap != null && !transparentBitmap.IsEmptyBitmap)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Paints the top-level menu: it refreshes the icon flag and measured offsets before
        /// drawing every link over the control's default painting.
        /// </summary>
        private void PopupMenuControl_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            BarItemLinkCollection links = ItemLinks;
            _MenuHasIcons = MenuHasIcons(links);
            UpdateOffsets(links);
            foreach (BarItemLink link in links)
                DrawItemLink(g, link, false);
        }

        /// <summary>
        /// Submenu links are found through the highlight: a highlighted submenu link supplies its
        /// own item's links, and a highlighted link inside a submenu supplies its owner's links.
        /// </summary>
        private void PopupSubMenuControl_Paint(object sender, PaintEventArgs e)
        {
            PopupMenuSubMenuBarControl popupMenuSubMenuBarControl = sender as PopupMenuSubMenuBarControl;
            if (popupMenuSubMenuBarControl == null)
                return;
            Graphics g = e.Graphics;
            BarItemLinkCollection subMenuLinks = null;
            BarItemLink menuLink = popupMenuSubMenuBarControl.Manager.HighlightedLink;
            if (menuLink is BarSubItemLink)
                subMenuLinks = ((BarSubItem)menuLink.Item).ItemLinks;
            if (subMenuLinks == null && menuLink != null && menuLink.OwnerItem is BarSubItem)
                subMenuLinks = ((BarSubItem)menuLink.OwnerItem).ItemLinks;
            if (subMenuLinks == null)
                return;
            _MenuHasIcons = MenuHasIcons(subMenuLinks);
            foreach (BarItemLink link in subMenuLinks)
                DrawItemLink(g, link, true);
        }

        /// <summary>
        /// Measures only once and needs at least two links, treating the first as a title and the
        /// second as an ordinary item.
        /// </summary>
        private void UpdateOffsets(BarItemLinkCollection links)
        {
            if (_DimensionsAreInitialized)
                return;
            if (links == null)
                return;
            if (links.Count <= 1)
                return;
            BarItemLink titleLink = links[0];
            BarItemLink itemLink = links[1];
            Graphics g = base.SubControl.CreateGraphics();
            using (Font font = new Font(MenuFontName, MenuTitleTextFontSize))
            {
                string displayCaption = titleLink.DisplayCaption;
                SizeF textSize = CodeRush.Graphics.MeasureString(g, displayCaption, font);
                // Example: a 24-pixel title link with 17-pixel text gives (24-17)/2 = 3, plus 1,
                // so 4.
                INT_MenuTitleTextOffsetY = (int)((titleLink.Bounds.Height - textSize.Height) / 2) + 1;
            }
            using (Font font = new Font(MenuFontName, MenuItemTextFontSize))
            {
                string displayCaption = itemLink.DisplayCaption;
                SizeF textSize = CodeRush.Graphics.MeasureString(g, displayCaption, font);
                // Example: a 20-pixel item with 13-pixel text gives 7/3, cut to 2.
                INT_MenuItemTextOffsetY = (int)((itemLink.Bounds.Height - textSize.Height) / 3);
            }
            g.Dispose();
            _DimensionsAreInitialized = true;
        }

        /// <summary>
        /// Redraws only the title links, and only when the title above the highlighted link differs
        /// from the last recorded active title, so moving within one section paints nothing.
        /// </summary>
        private void UpdateTitles(Graphics g, bool isSubMenu)
        {
            BarItemLinkCollection links = ItemLinks;
            if (links == null)
                return;
            BarItemLink activeTitleLink = GetActiveTitleLink(Manager.HighlightedLink);
            if (activeTitleLink == null)
                return;
            if (activeTitleLink.DisplayCaption == _ActiveTitleCaption)
                return;
            foreach (BarItemLink link in links)
            {
                if (IsTitleLink(link))
                    DrawItemLink(g, link, isSubMenu);
            }
        }

        /// <summary>
        /// Sums the screen heights of always-visible links, with the first non-zero height times
        /// the visible count as a floor; returns -1 when there is no link collection.
        /// </summary>
        private int GetLinksHeight()
        {
            BarItemLinkCollection links = ItemLinks;
            if (links == null)
                return -1;
            int visibleLinkCount = 0;
            int linkHeight = 0;
            int linksHeight = 0;
            for (int i = 0; i < links.Count; i++)
            {
                BarItemLink link = links[i];
                if (link != null && link.Item.Visibility == BarItemVisibility.Always)
                {
                    visibleLinkCount++;
                    if (linkHeight == 0)
                    {
                        if (link.ScreenBounds.Height != 0)
                            linkHeight = link.ScreenBounds.Height;
                    }
                    linksHeight += link.ScreenBounds.Height;
                }
            }
            // Example: three visible links where the first is 20 high and one reports 0 sum to 40,
            // so the floor of 3 × 20 = 60 is returned.
            if (linksHeight < visibleLinkCount * linkHeight)
                linksHeight = visibleLinkCount * linkHeight;
            return linksHeight;
        }

        /// <summary>
        /// Grows the menu form to at least the links' total height, stores that size in its
        /// location info, and moves the form to the show point only when it is somewhere else.
        /// </summary>
        internal void UpdateLocation()
        {
            if (SubControl != null)
            {
                ControlForm form = SubControl.FindForm() as ControlForm;
                if (form != null)
                {
                    int defaultHeight = GetLinksHeight();
                    int width = form.Width;
                    int height = form.Height;
                    if (height < defaultHeight)
                        height = defaultHeight;
                    Size size = new Size(width, height);
                    DevExpress.ZenmeRix.Controls.XtraBars.ViewInfo.LocationInfo info = form.locationInfo;
                    info.WindowSize = size;
                    if (info.ShowPoint != form.Location)
                    {
                        form.locationInfo = info;
                        form.Location = info.ShowPoint;
                    }
                }
            }
        }

        /// <summary>
        /// Shows the menu's form and the last recorded submenu form again after MakeTransparent hid
        /// them.
        /// </summary>
        public void MakeOpaque()
        {
            if (this.SubControl != null && this.SubControl.Form != null)
                this.SubControl.Form.Visible = true;
            if (_SubMenuControl != null && _SubMenuControl.Form != null)
                _SubMenuControl.Form.Visible = true;
        }

        /// <summary>
        /// Hides rather than closes both forms, so MakeOpaque can show them again.
        /// </summary>
        public void MakeTransparent()
        {
            if (this.SubControl != null && this.SubControl.Form != null)
                this.SubControl.Form.Visible = false;
            if (_SubMenuControl != null && _SubMenuControl.Form != null)
                _SubMenuControl.Form.Visible = false;
        }

        /// <summary>
        /// Replaces the default submenu form with this program's own form class.
        /// </summary>
        protected override SubMenuControlForm CreateForm(DevExpress.ZenmeRix.Controls.XtraBars.BarManager manager, PopupMenuBarControl pc)
        {
            return new PopupMenuSubControl(manager, pc);
        }

        /// <summary>
        /// Nothing is hooked when the menu has no sub control or no links yet.
        /// </summary>
        void HidablePopupMenu_Popup(object sender, EventArgs e)
        {
            if (this.SubControl == null)
                return;
            BarItemLinkCollection links = this.ItemLinks;
            if (links == null)
                return;
            // Handlers are attached on each popup, once each, so painting and highlight tracking
            // apply only while the menu is open.
            this.SubControl.Paint -= new PaintEventHandler(PopupMenuControl_Paint);
            this.SubControl.Paint += new PaintEventHandler(PopupMenuControl_Paint);
            this.Manager.HighlightedLinkChanged -= new HighlightedLinkChangedEventHandler(Manager_HighlightedLinkChanged);
            this.Manager.HighlightedLinkChanged += new HighlightedLinkChangedEventHandler(Manager_HighlightedLinkChanged);
            // Only direct submenu items are hooked here; items in nested submenus are hooked when
            // highlighted.
            foreach (BarItemLink link in links)
            {
                BarSubItem item = link.Item as BarSubItem;
                if (item != null)
                {
                    item.Popup -= new EventHandler(SubItem_Popup);
                    item.Popup += new EventHandler(SubItem_Popup);
                }
            }
        }

        /// <summary>
        /// Clears the per-popup state so the next popup records a fresh submenu and title.
        /// </summary>
        void HidablePopupMenu_CloseUp(object sender, EventArgs e)
        {
            _SubMenuControl = null;
            _ActiveTitleCaption = null;
        }

        /// <summary>
        /// The submenu control is taken from the item's first link; its paint handler is attached
        /// once and the control is kept for hiding and showing.
        /// </summary>
        void SubItem_Popup(object sender, EventArgs e)
        {
            BarSubItem item = sender as BarSubItem;
            if (item == null)
                return;
            if (item.Links.Count > 0)
            {
                PopupMenuSubItemLink link = item.Links[0] as PopupMenuSubItemLink;
                if (link != null && link.SubControl != null)
                {
                    _SubMenuControl = link.SubControl;
                    _SubMenuControl.Paint -= new PaintEventHandler(PopupSubMenuControl_Paint);
                    _SubMenuControl.Paint += new PaintEventHandler(PopupSubMenuControl_Paint);
                }
            }
        }

        /// <summary>
        /// Hooks a highlighted submenu item so that nested submenus also get owner drawing, then
        /// repaints the main menu's titles through a fresh Graphics that is disposed straight
        /// after.
        /// </summary>
        void Manager_HighlightedLinkChanged(object sender, HighlightedLinkChangedEventArgs e)
        {
            if (e.Link != null)
            {
                BarSubItem item = e.Link.Item as BarSubItem;
                if (item != null)
                {
                    item.Popup -= new EventHandler(SubItem_Popup);
                    item.Popup += new EventHandler(SubItem_Popup);
                }
            }
            if (this.SubControl != null)
                using (Graphics g = this.SubControl.CreateGraphics())
                    UpdateTitles(g, true);
        }
    }
}
