/*
 * Builds and drives a keyboard-navigable popup menu of smart-tag items, grouped under one title
 * row per provider, inside a hint window. Create opens a zero-size, fully transparent host window
 * at a location, sorts the providers, and fills the bar manager with a title item per provider
 * followed by that provider's items as buttons, nested sub menus or shared parent-menu groups.
 * Opening the popup hooks editor scroll events (and key events when handleKeys is set) and picks a
 * non-title link to highlight; closing unhooks them in a queued callback. Arrow keys move the
 * highlight with wraparound and skip title rows; accepting a button raises Accepted with the
 * ISmartTagItem stored in the item's Tag, while Escape or Alt raises Cancelled. Holding Ctrl fades
 * the menu and hides the preview hint, holding Shift fades code preview windows, and releasing
 * either key restores it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using PopupMenu = DevExpress.ZenmeRix.Controls.XtraBars.PopupMenu;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Diagnostics;
using General = DevExpress.CodeRush.Diagnostics.General;

using DevExpress.ZenmeRix.Controls.XtraBars;

namespace JalmeVo
{
	/// <summary>
	/// Hint window that hosts a HidablePopupMenu. Every bar item's Tag is either a
	/// SmartTagProviderBase, which makes it a title row, or an ISmartTagItem, which makes it an
	/// actionable row, and most of the logic below branches on which one it is.
	/// </summary>
	public class SmartTagPopupMenu : HintWindowBase
	{
        #region Events
        /// <summary>
        /// Raised by OnAccepted with the item behind the clicked button, after the popup has been
        /// asked to hide.
        /// </summary>
        public event MenuItemAcceptedEventHandler Accepted;
        /// <summary>
        /// Raised only by CancelLink, which runs on Escape or on Alt while the menu is open.
        /// </summary>
        public event EventHandler Cancelled;
		/// <summary>
		/// Raised at the end of ehMenuPopup, after the link to highlight is chosen and IsActive has
		/// become true.
		/// </summary>
		public event EventHandler MenuPopuped;
		/// <summary>
		/// Raised from the queued close-up callback, before the editor event handlers are unhooked.
		/// </summary>
		public event EventHandler MenuClosed;
		#endregion
		private System.ComponentModel.IContainer components = null;
		private PopupMenuBarManager barManager;
		private BarDockControl barDockControlTop;
		private BarDockControl barDockControlBottom;
		private BarDockControl barDockControlLeft;
		private BarDockControl barDockControlRight;
		private HidablePopupMenu pMenu;
		/// <summary>
		/// Overwritten by every CheckSpecialItem call, so it reflects the most recently built
		/// button.
		/// </summary>
		private bool _HasSpecialItems;
		/// <summary>
		/// True from ehMenuPopup until the queued close-up callback runs; HidePopup and the key
		/// handlers do nothing while it is false.
		/// </summary>
		private bool _IsActive;
        /// <summary>
        /// Fixed at construction; InitializeEvents and FinalizeEvents both read it, so key handlers
        /// are added and removed as a matching pair.
        /// </summary>
        private bool _HandleKeys;
        private BaseHintManager _BaseHintManager;
		/// <summary>
		/// Link to restore as the highlight. It is set on popup and on each highlight change, and
		/// cleared on close.
		/// </summary>
		private BarItemLink _LastBarItemLink;
        /// <summary>
        /// One-shot highlight override written by AddMenuItems when selectFirst is true and
        /// consumed by the next ehMenuPopup.
        /// </summary>
        private BarItemLink _ForceSelectLink;
        /// <summary>
        /// Created lazily through SmartTagProivders; filled only by AddTitle.
        /// </summary>
        private List<SmartTagProviderBase> _SmartTagProviders;
        /// <summary>
        /// Ctrl and Shift flags let the transparency calls fire once per press instead of on every
        /// repeated KeyDown; HidePopup resets both.
        /// </summary>
        private bool _CTRLKeyIsDown;
        private bool _SHIFTKeyIsDown;
        /// <summary>
        /// Captured from the preview hint just before MakeTransparent hides it.
        /// </summary>
        private double _HintOpacity;
        private bool _HintHasShadow;
        internal bool ParentedBySmartTagWindow { get; set; }

        /// <summary>
        /// Matches only providers that went through AddTitle, using List.Contains equality.
        /// </summary>
        internal bool ContainsSmartTagProivder(SmartTagProviderBase provider)
        {
            return SmartTagProivders.Contains(provider);
        }
        /// <summary>
        /// The hint manager must be created after InitializeComponent, because it wraps barManager
        /// and pMenu, which are null before that call.
        /// </summary>
        private SmartTagPopupMenu()
        {
            InitializeComponent();
            _BaseHintManager = new BarHintManager(barManager, pMenu);
		}
        /// <summary>
        /// handleKeys takes effect only when the popup opens and InitializeEvents subscribes the
        /// key handlers.
        /// </summary>
        public SmartTagPopupMenu(bool handleKeys)
            : this()
        {
            _HandleKeys = handleKeys;
        }
		/// <summary>
		/// Designer-style setup: a 320x72 client area with four empty dock controls.
		/// HighlightedLinkChanged is wired here so highlight tracking works from the first popup,
		/// and Popup/CloseUp drive the hooking and unhooking of editor events.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.barManager = new PopupMenuBarManager(this.components);
			this.barDockControlTop = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
			this.barDockControlBottom = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
			this.barDockControlLeft = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
			this.barDockControlRight = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
			this.pMenu = new HidablePopupMenu(this.components);
			((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pMenu)).BeginInit();
			this.SuspendLayout();
			// barManager
			this.barManager.AllowItemAnimatedHighlighting = false;
			this.barManager.DockControls.Add(this.barDockControlTop);
			this.barManager.DockControls.Add(this.barDockControlBottom);
			this.barManager.DockControls.Add(this.barDockControlLeft);
			this.barManager.DockControls.Add(this.barDockControlRight);
			this.barManager.Form = this;
			this.barManager.MaxItemId = 2;
			this.barManager.HighlightedLinkChanged += new HighlightedLinkChangedEventHandler(ehHighlightedLinkChanged);
			// barDockControlTop
			this.barDockControlTop.CausesValidation = false;
			this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
			this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
			this.barDockControlTop.Size = new System.Drawing.Size(320, 0);
			//
			// barDockControlBottom
			//
			this.barDockControlBottom.CausesValidation = false;
			this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.barDockControlBottom.Location = new System.Drawing.Point(0, 72);
			this.barDockControlBottom.Size = new System.Drawing.Size(320, 0);
			//
			// barDockControlLeft
			//
			this.barDockControlLeft.CausesValidation = false;
			this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
			this.barDockControlLeft.Location = new System.Drawing.Point(0, 0);
			this.barDockControlLeft.Size = new System.Drawing.Size(0, 72);
			//
			// barDockControlRight
			//
			this.barDockControlRight.CausesValidation = false;
			this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
			this.barDockControlRight.Location = new System.Drawing.Point(320, 0);
			this.barDockControlRight.Size = new System.Drawing.Size(0, 72);

			this.pMenu.Manager = this.barManager;
			this.pMenu.Name = "pMenu";

			this.pMenu.CloseUp += new EventHandler(this.ehMenuCloseUp);
			this.pMenu.Popup += new EventHandler(this.ehMenuPopup);

			//
			// SmartTagPopupMenu
			//
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(320, 72);
			this.Controls.Add(this.barDockControlLeft);
			this.Controls.Add(this.barDockControlRight);
			this.Controls.Add(this.barDockControlBottom);
			this.Controls.Add(this.barDockControlTop);
			this.DisplayTime = 0;
			this.Name = "SmartTagPopupMenu";
			((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pMenu)).EndInit();
			this.ResumeLayout(false);
		}
        /// <summary>
        /// Called from ehMenuPopup. The handlers are subscribed to global EventNexus events, so
        /// they keep firing until FinalizeEvents removes them.
        /// </summary>
        private void InitializeEvents()
        {
            EventNexus.EditorScrolled +=new EditorScrolledEventHandler(ehEditorScrolled);
            if (_HandleKeys)
            {
                EventNexus.KeyPressed += new KeyPressedEventHandler(ehKeyPressed);
                EventNexus.KeyDown += new KeyDownEventHandler(ehKeyDown);
                EventNexus.KeyUp += new KeyUpEventHandler(ehKeyUp);
            }
        }

        /// <summary>
        /// Removing a freshly created delegate works because delegate equality compares target and
        /// method; the same _HandleKeys check keeps removal symmetric with InitializeEvents.
        /// </summary>
        private void FinalizeEvents()
        {
            EventNexus.EditorScrolled -= new EditorScrolledEventHandler(ehEditorScrolled);
            if (_HandleKeys)
            {
                EventNexus.KeyPressed -= new KeyPressedEventHandler(ehKeyPressed);
                EventNexus.KeyDown -= new KeyDownEventHandler(ehKeyDown);
                EventNexus.KeyUp -= new KeyUpEventHandler(ehKeyUp);
            }
        }

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only the component container, which owns barManager and pMenu, is disposed here.
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
        /// <summary>
        /// Returns the sibling collection of a link: the owning sub menu's links when the link sits
        /// inside a BarSubItem, otherwise the top-level menu links. A null link also yields the
        /// top-level links.
        /// </summary>
        private BarItemLinkCollection GetLinks(BarItemLink link)
        {
				BarSubItem barSubItem = link != null ? link.OwnerItem as BarSubItem : null;
				if (barSubItem != null)
					return barSubItem.ItemLinks;
			return pMenu.ItemLinks;
        }
        /// <summary>
        /// Position of a link among its siblings, or -1 when there is no collection or the link is
        /// absent.
        /// </summary>
        private int GetLinkIndex(BarItemLink link)
        {
            BarItemLinkCollection linkCollection = GetLinks(link);
            if (linkCollection == null) 
                return -1;
            return linkCollection.IndexOf(link);
        }
        /// <summary>
        /// Same lookup as GetLinkIndex.
        /// </summary>
        private int GetLinksIndex(BarItemLink link)
        {
            BarItemLinkCollection linkCollection = GetLinks(link);
            if (linkCollection == null) 
                return -1;
            return linkCollection.IndexOf(link);
        }
        /// <summary>
        /// Sibling count, or 0 when there is no collection; MoveLink uses it as the wrap bound.
        /// </summary>
        private int GetLinksCount(BarItemLink link)
        {
            BarItemLinkCollection linkCollection = GetLinks(link);
            if (linkCollection == null) 
                return 0;
            return linkCollection.Count;
        }
        /// <summary>
        /// Indexes without a bounds check, so callers must pass 0 to count-1; MoveLink wraps the
        /// index before calling.
        /// </summary>
        private BarItemLink GetLink(BarItemLink link, int index)
        {
            BarItemLinkCollection linkCollection = GetLinks(link);
            if (linkCollection == null) 
                return null;
            return linkCollection[index];
        }
        /// <summary>
        /// Finds the first link in item.Links whose Item is this same item, or null.
        /// </summary>
        private BarItemLink GetLink(BarItem item)
        {
            if (item == null || item.Links == null) 
                return null;
            for (int i = 0; i < item.Links.Count; i++)
                if (item.Links[i].Item == item)
                    return item.Links[i];
            return null;
        }
        /// <summary>
        /// A negative index (for example, GetLinkIndex missing the link) is ignored rather than
        /// passed to the indexer.
        /// </summary>
        private void HighlightLink(BarItemLink link, int index)
        {
            if (index < 0) return;
            BarItemLink newLink = GetLink(link, index);
            if (newLink != null) HighlightLink(newLink);
        }
        /// <summary>
        /// SelectLink changes the highlight; Invalidate forces the row to repaint with it.
        /// </summary>
        private void HighlightLink(BarItemLink link)
        {
			if (barManager == null) return;
			barManager.SelectLink(link);
			link.Invalidate();
        }
        /// <summary>
        /// Addresses top-level links only, and ignores indexes outside 0 to count-1.
        /// </summary>
        internal void HighlightLink(int index)
        {
	        if (barManager == null || pMenu == null
	            || index < 0 || index > pMenu.ItemLinks.Count - 1) return;
	        barManager.SelectLink(pMenu.ItemLinks[index]);
	        pMenu.ItemLinks[index].Invalidate();
        }
        /// <summary>
        /// Moves the highlight by delta among the current link's siblings with wraparound, skipping
        /// title rows in the same direction.
        /// </summary>
        private void MoveLink(int delta)
        {
            int index;
            BarItemLink link = barManager.HighlightedLink;
            // With nothing highlighted, the first top-level link is chosen directly and no title
            // skipping is done.
            if (link == null)
                index = 0;
            else
            {
                index = GetLinkIndex(link);
                index += delta;
                int highBound = GetLinksCount(link);
                // Wraps the index, e.g. with 4 siblings, index 3 + 1 = 4 becomes 0, and 0 - 1 = -1
                // becomes 3.
                if (index < 0)
                    index = highBound - 1;
                if (index > highBound - 1)
                    index = 0;
                BarItemLink currentLinkInternal = GetLink(link, index);
                // Keeps stepping past title rows, e.g. from B1 in [TitleA, A1, TitleB, B1], down
                // wraps to 0 (TitleA) and then steps to 1 (A1).
                while (IsTitleLink(currentLinkInternal))
                {
	                // Without this exit the loop would never end when only title rows exist; note
	                // that the check looks at top-level links even when navigating a sub menu.
	                if (MenuContainsOnlyTitleLinks()) break;
	                if (IsTitleLink(currentLinkInternal)) index += delta;
	                if (index < 0)
	                    index = highBound - 1;
	                if (index > highBound - 1)
	                    index = 0;
                    currentLinkInternal = GetLink(link, index);
                }
            }
            HighlightLink(link, index);
        }
        /// <summary>
		/// Clicks button/opens submenu/selects first visible child.
        /// </summary>
        private void AcceptLinkOnClick()
        {
			// Any exception, including one thrown by an Accepted handler, is logged and not
			// rethrown.
			try
			{
				BarItemLink link = barManager.HighlightedLink;
				if (link == null) return;
				// Sub-menu rows open instead of being accepted.
				if (link is BarSubItemLink)
				{
					LinkOpenMenu();
					return;
				}
				try
				{
					// The popup is hidden before Accepted runs, and the finally block hides it
					// again even if a handler throws.
					HidePopup();
					// Expects the Tag of the highlighted link to be an ISmartTagItem, as
					// AddBarButton sets it; any other Tag type throws InvalidCastException, which
					// the outer catch logs.
					ISmartTagItem item = (ISmartTagItem)link.Item.Tag;
					if (item != null)
						OnAccepted(item);
				}
				finally
				{
					HidePopup();
				}
			}
			catch (Exception ex)
			{ General.Log.SendException(ex); }
        }
        internal void MoveLinkDown()
		{
			MoveLink(1);
		}
        internal void MoveLinkUp()
		{
			MoveLink(-1);
		}
        /// <summary>
        /// PerformClick raises ItemClick, which on buttons built by AddBarButton reaches
        /// ehButtonItemClick and then AcceptLinkOnClick; this is the Enter-key path.
        /// </summary>
        internal void AcceptLink()
		{
			BarItemLink link = barManager.HighlightedLink;
			if (link == null) return;
			link.Item.PerformClick();
		}
        internal void CancelLink()
        {
            HidePopup();
            if (Cancelled != null)
                Cancelled(this, EventArgs.Empty);
        }
		/// <summary>
		/// Opens the highlighted sub menu and moves the highlight to its first visible link. On a
		/// plain row, or on a sub menu that cannot open, it acts like the Down arrow.
		/// </summary>
		internal void LinkOpenMenu()
		{
			BarItemLink link = barManager.HighlightedLink;
			if (link == null) return;
			if (link is BarSubItemLink)
			{
				BarSubItemLink barSubItemLink = (BarSubItemLink)link;
				if (barSubItemLink.CanOpenMenu)
				{
					barSubItemLink.OpenMenu();
					// If the opened sub menu has no visible links, the highlight stays on the
					// sub-menu row.
					if (barSubItemLink.VisibleLinks == null) return;
					if (barSubItemLink.VisibleLinks.Count <= 0) return;
					BarItemLink innerLink = barSubItemLink.VisibleLinks[0];
					barManager.SelectLink(innerLink);
					innerLink.Invalidate();
					return;
				}
				else
					MoveLinkDown();
				return;
			}
			MoveLinkDown();
		}
        /// <summary>
        /// Inside a sub menu, OwnerItem is the parent BarSubItem: its menu is closed and the
        /// highlight returns to its row. At top level (OwnerItem null) it acts like the Up arrow.
        /// </summary>
        internal void LinkCloseMenu()
        {
            BarItemLink link = barManager.HighlightedLink;
            if (link == null) return;
            BarItem item = link.OwnerItem;
            if (item == null)
				MoveLinkUp();
            else
            {
                BarItemLink barItemLink = GetLink(item);
                if (barItemLink != null)
                {
                    if (barItemLink is BarSubItemLink)
                        ((BarCustomContainerItemLink)(BarSubItemLink)barItemLink).CloseMenu();
                    barManager.SelectLink(barItemLink);
                    barItemLink.Invalidate();
                }
            }
        }
        /// <summary>
        /// Shows the hint again only if it is still alive; opacity and shadow are not reapplied
        /// here.
        /// </summary>
        private void MakeOpaque()
        {
            pMenu.MakeOpaque();
            if (_BaseHintManager.HintIsAlive)
            {
                _BaseHintManager.Hint.Show();
            }
        }
        /// <summary>
        /// Hides the hint only while it is showing a preview.
        /// </summary>
        private void MakeTransparent()
        {
            pMenu.MakeTransparent();
            if (_BaseHintManager.ShowingPreview && _BaseHintManager.HintIsAlive)
            {
                _HintOpacity = _BaseHintManager.Hint.Opacity;
                _HintHasShadow = _BaseHintManager.Hint.HasShadow;
                _BaseHintManager.Hint.Hide();
            }
        }

        private List<SmartTagProviderBase> SmartTagProivders
        {
            get
            {
                if(_SmartTagProviders ==null)
                    _SmartTagProviders = new List<SmartTagProviderBase>();
                return _SmartTagProviders;
            }
        }
        /// <summary>
        /// Title rows are BarButtonItems tagged with the provider, which is what IsTitleLink tests.
        /// One trailing "!" is dropped from the caption, e.g. "Declare!" becomes "Declare", and the
        /// title is always appended at the end.
        /// </summary>
        internal void AddTitle(SmartTagProviderBase provider)
        {
            SmartTagProivders.Add(provider);
            BarButtonItem titleItem = new BarButtonItem();
            string caption = provider.DisplayName;
            if (caption.EndsWith("!"))
                caption = caption.Substring(0, caption.Length - 1);
			titleItem.Caption = caption;
            titleItem.Tag = provider;
            AddBarItem(titleItem, true);
        }
        /// <summary>
        /// Maps each provider to its title item by scanning every registered item. Dictionary.Add
        /// throws if two title items carry the same provider, e.g. when AddTitle has run twice for
        /// it.
        /// </summary>
        private Dictionary<SmartTagProviderBase, BarItem> CollectSmartTagProvidersInMenu()
        {
            Dictionary<SmartTagProviderBase, BarItem> result = new Dictionary<SmartTagProviderBase, BarItem>();
            foreach (BarItem item in barManager.Items)
            {
                if (item != null && item.Tag != null)
                {
                    SmartTagProviderBase smartTagProvider = item.Tag as SmartTagProviderBase;
                    if (smartTagProvider != null)
                    {
                        result.Add(smartTagProvider, item);
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Counts registered items whose ISmartTagItem Provider is this provider, by reference,
        /// scanning barManager.Items rather than menu links.
        /// </summary>
        private int GetSmartTagProviderChildItemsCount(SmartTagProviderBase smartTagProvider)
        {
            int result = 0;
            foreach (BarItem item in barManager.Items)
            {
                if (item != null)
                {
                    ISmartTagItem smartTagItem = item.Tag as ISmartTagItem;
                    if (smartTagItem != null && smartTagItem.Provider == smartTagProvider)
                    {
                        result++;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Title rows and hidden items do not count, e.g. a menu holding only titles, or only items
        /// with Visibility Never, is empty.
        /// </summary>
        internal bool IsEmpty()
		{
			if (barManager.Items == null) 
				return true;
			int notEmptyCount = 0;
			foreach (BarItem item in barManager.Items)
			{
				if (item != null && item.Visibility == BarItemVisibility.Always
					&& !(item.Tag is SmartTagProviderBase))
					notEmptyCount++;
			}
			return notEmptyCount == 0;
		}
        /// <summary>
        /// Titles with no items are hidden with Visibility Never, not removed, so they stay in
        /// barManager.Items.
        /// </summary>
        internal void RemoveEmptySmartTagProviders()
        {
            Dictionary<SmartTagProviderBase, BarItem> smartTagProvidersInMenu = CollectSmartTagProvidersInMenu();
            if (smartTagProvidersInMenu == null || smartTagProvidersInMenu.Count == 0) return;

            foreach (KeyValuePair<SmartTagProviderBase, BarItem> item in smartTagProvidersInMenu)
            {
                if (GetSmartTagProviderChildItemsCount(item.Key) == 0)
                {
                    item.Value.Visibility = BarItemVisibility.Never;
                }
            }
        }
		/// <summary>
		/// The font is set before registration. Default position appends; otherwise the item is
		/// inserted before the link that follows its provider's last link.
		/// </summary>
		private void AddBarItem(BarItem subItem, bool addInDefaultPosition)
		{
			if (subItem == null) return;
			AdjustFontSettings(subItem);
			barManager.Items.Add(subItem);

			if (addInDefaultPosition)
			{
				pMenu.AddItem(subItem);
				return;
			}

			// For example, with [TitleA, A1, TitleB, B1] a new A item gets TitleB back and lands
			// between A1 and TitleB; if the provider's last link is the last in the menu, null
			// comes back and the item is appended.
			BarItemLink positoinLink = FindLastItemWithSameTag(subItem.Tag as ISmartTagItem, pMenu.ItemLinks);
			if (positoinLink == null)
				pMenu.AddItem(subItem);
			else
				pMenu.InsertItem(positoinLink, subItem);
		}
        /// <summary>
        /// Returns the link just after the last link belonging to the same provider. Title rows
        /// count through their provider Tag and items through their Provider, so the result is null
        /// when there is no match or the match is last.
        /// </summary>
        private BarItemLink FindLastItemWithSameTag(ISmartTagItem smartTagItem, BarItemLinkCollection barItemLinkCollection)
        {
            if (smartTagItem == null) return null;
            SmartTagProviderBase itemTag = smartTagItem.Provider;
            if (itemTag == null) return null;
            if (barItemLinkCollection == null || barItemLinkCollection.Count == 0) return null;

            BarItemLink barItemLink = null;
            for (int i = 0; i < barItemLinkCollection.Count; i++)
            {
                BarItemLink link = barItemLinkCollection[i];
                if (link != null && link.Item != null && link.Item.Tag != null)
                {
                    SmartTagProviderBase tag = link.Item.Tag as SmartTagProviderBase;
                    if (tag == null)
                    {
                        ISmartTagItem tagItem = link.Item.Tag as ISmartTagItem;
                        if (tagItem != null)
                        {
                            tag = tagItem.Provider;
                        }
                    }

                    if (tag != null && tag == itemTag)
                    {
                        barItemLink = link;
                    }
                }
            }
            if (barItemLink == null) return null;
            int index = barItemLinkCollection.IndexOf(barItemLink);
            if (index < 0 || index == barItemLinkCollection.Count - 1) return null;
            return barItemLinkCollection[index+1];
        }
        /// <summary>
        /// Title rows get the title font size and all other rows the item size; a new Font is
        /// created for each call.
        /// </summary>
        private void AdjustFontSettings(BarItem subItem)
        {
            float fontSize;
            if (IsTitleLink(subItem))
                fontSize = HidablePopupMenu.MenuTitleTextFontSize;
            else 
                fontSize = HidablePopupMenu.MenuItemTextFontSize;
            subItem.Appearance.Options.UseFont = true;
            subItem.Appearance.Font = new Font(HidablePopupMenu.MenuFontName, fontSize);
        }
		/// <summary>
		/// Creates a BarSubItem tagged with the item, attaches it, and then fills it recursively
		/// through AddMenuItems without selecting anything.
		/// </summary>
		private BarSubItem AddSubMenuItems(BarSubItem subItem, ISmartTagItem item, bool addInDefaultPosition)
		{
			BarSubItem newSubItem = new DevExpress.ZenmeRix.Controls.XtraBars.BarSubItem(barManager, item.Caption);
			AdjustFontSettings(newSubItem);
			newSubItem.Tag = item;
			if (subItem != null)
				subItem.AddItem(newSubItem);
			else
				AddBarItem(newSubItem, addInDefaultPosition);
			ISmartTagItem[] items = item.GetSubMenuItems();
			if (items != null && items.Length > 0)
			{
				//try to sort items on their names
				try
				{
					// If sorting throws, the error is logged and the children keep their original
					// order.
					if (item.SortSubMenuItems)
						Array.Sort(items, new SmartTagItemByNameComparer());
				} 
				catch (Exception ex){ General.Log.SendException(ex); }
				// Children without a provider inherit the parent's, so provider grouping and the
				// child counts used by RemoveEmptySmartTagProviders include them.
				foreach (ISmartTagItem subMenuItem in items)
				{
					if (subMenuItem.Provider == null)
						subMenuItem.Provider = item.Provider;
				}
			}
			// Null or empty children leave the sub menu empty, because AddMenuItems returns at
			// once.
			AddMenuItems(newSubItem, items, false, addInDefaultPosition);
			return newSubItem;
		}

		/// <summary>
		/// BeginGroup is applied only when the button is placed inside a sub menu; the ItemClick
		/// hookup is what makes the button acceptable.
		/// </summary>
		private BarButtonItem AddBarButton(BarSubItem subItem, ISmartTagItem item, bool addInDefaultPosition)
		{
			BarButtonItem btn = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem(barManager, item.Caption);
			btn.Tag = item;
			AdjustFontSettings(btn);
			CheckSpecialItem(item, btn);
			btn.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(ehButtonItemClick);
			if (subItem != null)
				subItem.AddItem(btn).BeginGroup = item.BeginGroup;
			else
				AddBarItem(btn, addInDefaultPosition);
			return btn;
		}
		/// <summary>
		/// HasSubMenuItems wins over ParentMenu, and a plain button is the fallback.
		/// </summary>
		private BarItem AddBarItem(BarSubItem subItem, ISmartTagItem item, bool addInDefaultPosition)
		{
			BarItem newItem = null;
			if (item.HasSubMenuItems)
				newItem = AddSubMenuItems(subItem, item, addInDefaultPosition);
			else if (!String.IsNullOrEmpty(item.ParentMenu))
				newItem = AddParentMenuItems(subItem, item, addInDefaultPosition);
			else
				newItem = AddBarButton(subItem, item, addInDefaultPosition);
			return newItem;
		}
        /// <summary>
		/// Should be called BEFORE adding the first menu item 
		/// </summary>
        internal void BeginItemsUpdate()
        {
            pMenu.BeginUpdate();
        }
        /// <summary>
		/// Should be called AFTER adding the last menu item.
        /// </summary>
        internal void EndItemsUpdate()
        {
            pMenu.EndUpdate();
        }
        /// <summary>
        /// Top-level insertion that groups the item after its provider's existing rows instead of
        /// appending it.
        /// </summary>
        internal BarItem AddBarItem(ISmartTagItem item)
        {
            return AddBarItem(null, item, false);
        }
		/// <summary>
		/// With selectFirst, the link of the first created item becomes _ForceSelectLink; when
		/// several providers do this, the last call wins.
		/// </summary>
		private void AddMenuItems(BarSubItem subItem, ISmartTagItem[] items, bool selectFirst, bool addInDefaultPosition)
		{
      if(items == null || items.Length == 0)
        return;      
			BarItem firstLink = null;
			for(int i=0;i<items.Length;i++)
			{
				ISmartTagItem item = items[i];
				BarItem link = AddBarItem(subItem, item, addInDefaultPosition);
				if (selectFirst && i==0)
					firstLink=link;
			}
			if (selectFirst && firstLink != null)
			{
				BarItemLink linkInset = GetLink(firstLink);
				if (linkInset != null)
				{
					this._ForceSelectLink = linkInset;
				}
			}
		}
		/// <summary>
		/// Items sharing the same ParentMenu caption share one sub menu, e.g. two items with
		/// ParentMenu "Convert" end up as two buttons under a single "Convert" row. The sub menu's
		/// Tag is overwritten by each item placed in it, and a reused sub menu is not added to the
		/// top level a second time.
		/// </summary>
		private BarItem AddParentMenuItems(BarSubItem subItem, ISmartTagItem item, bool addInDefaultPosition)
		{
			BarSubItem parentMenuBarSubItem = GetParentMenuItem(item);
			AdjustFontSettings(parentMenuBarSubItem);
			parentMenuBarSubItem.Tag = item;
			if (subItem != null)
				subItem.AddItem(parentMenuBarSubItem);
			else
				if (!barManager.Items.Contains(parentMenuBarSubItem))
				AddBarItem(parentMenuBarSubItem, addInDefaultPosition);

			AddBarButton(parentMenuBarSubItem, item, addInDefaultPosition);
			return parentMenuBarSubItem;
		}
		/// <summary>
		/// Matches the first registered BarSubItem whose caption equals ParentMenu exactly. A new
		/// one is created without a manager and gets registered later through AddBarItem.
		/// </summary>
		private BarSubItem GetParentMenuItem(ISmartTagItem item)
		{
			BarSubItem parentMenuBarSubItem = null;

			foreach (BarItem barItem in barManager.Items)
			{
				BarSubItem si = barItem as BarSubItem;
				if (si != null && si.Caption == item.ParentMenu)
				{
					parentMenuBarSubItem = si;
					break;
				}
			}

			if (parentMenuBarSubItem == null)
			{
                parentMenuBarSubItem = new BarSubItem();
                parentMenuBarSubItem.Caption = item.ParentMenu;
			}
			return parentMenuBarSubItem;
		}
        /// <summary>
        /// Adds bare title rows for providers whether or not they have items.
        /// </summary>
        internal void AddSmartTagProvidersWithoutChild(SmartTagProviderBase[] smartTagProviders)
        {
			if (smartTagProviders == null) return;
			foreach (SmartTagProviderBase titleProvider in smartTagProviders)
			{
				AddTitle(titleProvider);
			}
        }
		/// <summary>
		/// A title is added only when the provider has items. menuIsEmpty is only ever cleared, so
		/// the caller must start it at true. The first item is preselected when GetLastItem returns
		/// something.
		/// </summary>
		internal void AddMenuItemForProvider(ref bool menuIsEmpty, SmartTagProviderBase provider)
		{
			ISmartTagItem[] items = SmartTagUtils.GetItems(provider);
			if (items != null && items.Length > 0)
			{
				menuIsEmpty = false;
				AddTitle(provider);
			}
			ISmartTagItem lastInset = SmartTagUtils.GetLastItem(items);
			AddMenuItems(null, items, lastInset != null, true);
		}
        /// <summary>
        /// Clears all previously registered items before rebuilding. providers must not be null,
        /// and the update bracket is closed even if adding fails.
        /// </summary>
        protected void AddMenuItems(SmartTagProviderBase[] providers, out bool menuIsEmpty)
        {
            menuIsEmpty = true;
            pMenu.BeginUpdate();
            try
            {
                barManager.Items.Clear();
                foreach (SmartTagProviderBase provider in providers)
                {
                    AddMenuItemForProvider(ref menuIsEmpty, provider);
                }
            }
            finally
            {
                pMenu.EndUpdate();
            }
        }
		/// <summary>
		/// The hint's selection is cleared before handlers run.
		/// </summary>
		protected void OnAccepted(ISmartTagItem item)
		{
			_BaseHintManager.ClearSelectedItem();
			if (Accepted != null)
				Accepted(this, item);
		}
        /// <summary>
        /// Both public overloads use handleKeys = true.
        /// </summary>
        public static SmartTagPopupMenu Create(Point location, SmartTagProviderBase[] items)
        {
            bool menuIsEmpty;
            return Create(location, items, out menuIsEmpty);
        }

        public static SmartTagPopupMenu Create(Point location, SmartTagProviderBase[] items, out bool menuIsEmpty)
        {
            return Create(location, items, true, out menuIsEmpty);
        }

		/// <summary>
		/// Creates an empty menu that callers fill through AddTitle and AddBarItem.
		/// </summary>
		internal static SmartTagPopupMenu Create(Point location, bool handleKeys)
		{
			return GetMenu(location, handleKeys);
		}

		/// <summary>
		/// The host window is shown at zero size and then made fully transparent, so only the popup
		/// menu itself appears.
		/// </summary>
		private static SmartTagPopupMenu GetMenu(Point location, bool handleKeys)
		{
			SmartTagPopupMenu menu = new SmartTagPopupMenu(handleKeys);
			menu.Size = new Size(0, 0);
			menu.Location = location;
			menu.Show();
			menu.Opacity = 0;
			return menu;
		}

        /// <summary>
        /// Content updates are suspended while the menu is built, and resumed even if building
        /// throws.
        /// </summary>
        public static SmartTagPopupMenu Create(Point location, SmartTagProviderBase[] items, bool handleKeys, out bool menuIsEmpty)
        {
            CodeRush.Content.BeginUpdate();
            try
            {
                SmartTagPopupMenu menu = GetMenu(location, handleKeys);
                SmartTagUtils.Sort(items);
                menu.AddMenuItems(items, out menuIsEmpty);
                return menu;
            }
            finally
            {
                CodeRush.Content.EndUpdate();
            }
        }
		/// <summary>
		/// Restores the highlight to _LastBarItemLink if it is set by the time ShowPopup returns.
		/// </summary>
		public void ShowPopup(Point location)
        {
            pMenu.ShowPopup(location);
			if (this._LastBarItemLink != null)
				HighlightLink(this._LastBarItemLink);
        }
        internal void UpdateLocation()
        {
            pMenu.UpdateLocation();
        }
		/// <summary>
		/// Resetting the modifier flags keeps the next press from being treated as still held.
		/// </summary>
		public void HidePopup()
		{
            _CTRLKeyIsDown = false;
            _SHIFTKeyIsDown = false;
			if (pMenu != null && IsActive)
				pMenu.HidePopup();
        }
        /// <summary>
        /// If the saved link is a title row, the highlight moves down to the next non-title row.
        /// </summary>
        internal void HighlightSelectedItem()
        {
            if (_LastBarItemLink != null)
            {
                HighlightLink(_LastBarItemLink);
                if (IsTitleLink(_LastBarItemLink) && !MenuContainsOnlyTitleLinks())
                    MoveLinkDown();
            }
        }
        private bool IsTitleLink(BarItemLink link)
        {
            if (link == null) return false;
            BarItem item = link.Item;
            if (item == null) return false;
            object tag = item.Tag;
            if (tag == null) return false;
			return (tag is SmartTagProviderBase);
        }
        private bool IsTitleLink(BarItem item)
        {
            if (item == null) return false;
            object tag = item.Tag;
            if (tag == null) return false;
			return (tag is SmartTagProviderBase);
        }
        /// <summary>
        /// Action items get a glyph from the shared 16x16 image list; other item types keep the
        /// default look.
        /// </summary>
        private void CheckSpecialItem(ISmartTagItem item, BarButtonItem button)
        {
            int counter = 0;

            if (item.ItemType == SmartTagItemType.ActionItem)
            {
                button.Glyph = DevExpress.CodeRush.StructuralParser.SharedImages.Images16x16.Images[396];
                counter++;
            }

            if (counter > 0)
                _HasSpecialItems = true;
            else
                _HasSpecialItems = false;
        }
        /// <summary>
        /// Passes an empty rectangle array to the hint manager's location calculation.
        /// </summary>
        public Point GetBigHintLocation()
        {
            if (_BaseHintManager == null)
                return Point.Empty;

            return _BaseHintManager.GetHintLocation(new Rectangle[] { });
        }

        public PopupMenu GetPopupMenu()
        {
            return pMenu;
        }

        /// <summary>
        /// Highlights row 1 when row 0 is a title and the menu holds more than titles; otherwise it
        /// highlights row 0. A pending _ForceSelectLink overrides this choice once and is then
        /// cleared.
        /// </summary>
        private void ehMenuPopup(object sender, EventArgs e)
		{
			InitializeEvents();
			CodeRush.Refactoring.MenuActivated();
			_LastBarItemLink = null;
			if (pMenu.ItemLinks != null && pMenu.ItemLinks.Count > 0)
			{
				int linkIndexToHighlight = 0;
				if (IsTitleLink(pMenu.ItemLinks[0])
					&& pMenu.ItemLinks.Count > 1
					&& !MenuContainsOnlyTitleLinks())
					linkIndexToHighlight = 1;
				BarItemLink barItemLink = pMenu.ItemLinks[linkIndexToHighlight];
				if (this._ForceSelectLink != null)
				{
					barItemLink = _ForceSelectLink;
					this._ForceSelectLink = null;
				}
				_LastBarItemLink = barItemLink;
			}
			_IsActive = true;
			if (this.MenuPopuped != null)
				this.MenuPopuped(this, EventArgs.Empty);
		}

        /// <summary>
        /// Cleanup is queued through CodeRush.Synchronization rather than run inside the CloseUp
        /// handler. It then runs in order: hiding notification, deactivation, state reset,
        /// MenuClosed, and finally unhooking the editor events.
        /// </summary>
        private void ehMenuCloseUp(object sender, EventArgs e)
		{
			CodeRush.Synchronization.BeginInvoke(new System.Action(() => 
			{              
				EventNexus.OnSmartTagMenuHiding();
				CodeRush.Refactoring.MenuDeactivated();
				_IsActive = false;
				_BaseHintManager.SetSelectedItem(null);
				_LastBarItemLink = null;

				if (MenuClosed != null)
					MenuClosed(this, EventArgs.Empty);

				FinalizeEvents();
			}));
        }
		private void ehButtonItemClick(object sender, ItemClickEventArgs e)
		{
			AcceptLinkOnClick();
		}
		private void SubItem_Popup(object sender, EventArgs e)
		{
			_BaseHintManager.HideHint();
		}
        /// <summary>
        /// Also true for an empty menu, because the loop never runs.
        /// </summary>
        private bool MenuContainsOnlyTitleLinks()
        {
			foreach (BarItemLink link in pMenu.ItemLinks)
			{
				if (IsTitleLink(link)) 
					continue;
				return false;
			}
			return true;
		}
		/// <summary>
		/// A highlighted title row is bounced to the next row. A highlighted item is reported to
		/// its ISmartTagItem and to the hint manager. A null link restores the last highlight if
		/// one exists; otherwise the hint selection is cleared.
		/// </summary>
		private void ehHighlightedLinkChanged(object sender, HighlightedLinkChangedEventArgs e)
		{
			try
			{
				if (e.Link != null && e.Link.Item != null)
				{
					BarItem item = e.Link.Item;
					if (IsTitleLink(e.Link) && !MenuContainsOnlyTitleLinks())
					{
						MoveLinkDown();
						return;
					}
					if (item.Tag is ISmartTagItem)
					{
						ISmartTagItem smartTagItem = (ISmartTagItem)item.Tag;
						smartTagItem.SelectMenuItem(smartTagItem);
						_BaseHintManager.ShowBigHint = smartTagItem.ShowBigHint;
						_BaseHintManager.SetSelectedItem(smartTagItem);
					}
					else
						_BaseHintManager.ClearSelectedItem();
					_LastBarItemLink = e.Link;
				}
				else
					if ((e.Link == null) && (_LastBarItemLink != null))
					HighlightLink(_LastBarItemLink);
				else
					_BaseHintManager.ClearSelectedItem();
			}
			catch (Exception ex)
			{ General.Log.SendException(ex); }
		}
		/// <summary>
		/// Runs only while the menu is open and visible. Every key that reaches the end is eaten,
		/// so typing does not reach the editor while the menu has focus.
		/// </summary>
		private void ehKeyPressed(KeyPressedEventArgs ea)
		{
			if (!IsActive || pMenu == null || !pMenu.Opened || !pMenu.Visible)
				return;
			// While Ctrl or Shift is tracked as held, any key press restores full opacity and is
			// swallowed.
			if (_CTRLKeyIsDown || _SHIFTKeyIsDown)
			{
				MakeOpaque();
				DevExpress.CodeRush.UserControls.CodePreviewWindowManager.MakeOpaque();
				ea.EatKey();
				ea.EatKey();
                return;
			}
			// Other modified keys pass through untouched.
			if (ea.AltKeyDown || ea.CtrlKeyDown || ea.ShiftKeyDown) return;
			BarItemLink link = barManager.HighlightedLink;
			// Home and End act on the highlighted link's own level; landing on a title row is
			// corrected by ehHighlightedLinkChanged.
			BarItemLinkReadOnlyCollection linksLevelList = (link != null) ? link.Links : null;
			switch((Keys)ea.KeyCode)
			{
				case Keys.Home:
				case Keys.PageUp:
					
					if (linksLevelList != null && linksLevelList.Count > 0)
                		HighlightLink(linksLevelList[0]);
					ea.EatKey();
					break;
				case Keys.End:
				case Keys.PageDown:
					if (linksLevelList != null && linksLevelList.Count > 0)
                		HighlightLink(linksLevelList[linksLevelList.Count - 1]);
					ea.EatKey();
					break;
				case Keys.Down:
					MoveLinkDown();
					ea.EatKey();
					break;
				case Keys.Up:
					MoveLinkUp();
					ea.EatKey();
					break;
				case Keys.Space:
				case Keys.Right:
					LinkOpenMenu();
					break;
				case Keys.Left:
					LinkCloseMenu();
					break;
				case Keys.Enter:
					AcceptLink();
					ea.EatKey();
					break;
				case Keys.Escape:
					CancelLink();
					ea.EatKey();
					break;
			}
			ea.EatKey();
		}

        /// <summary>
        /// Scrolling closes the menu and repaints the text view.
        /// </summary>
        private void ehEditorScrolled(EditorScrolledEventArgs ea)
		{
			if(!IsActive) 
				return;
			HidePopup();
            if (ea.TextView != null)
				ea.TextView.Invalidate();
		}
		/// <summary>
		/// Alt cancels an open menu. The first KeyDown with Ctrl makes the menu transparent, and
		/// the first with Shift fades the code preview windows.
		/// </summary>
		private void ehKeyDown(KeyDownEventArgs ea)
		{
			if (IsActive && pMenu != null && pMenu.Opened && pMenu.Visible && ea.AltKeyDown)
			{
				CancelLink();
				return;
			}
			bool ctrl = ea.CtrlKeyDown;
			bool shift = ea.ShiftKeyDown;

			if (ctrl && !_CTRLKeyIsDown)
			{
				_CTRLKeyIsDown = true;
				MakeTransparent();
			}

			if (shift && !_SHIFTKeyIsDown)
			{
				_SHIFTKeyIsDown = true;
				DevExpress.CodeRush.UserControls.CodePreviewWindowManager.MakeTransparent();
			}
		}

		/// <summary>
		/// Each flag clears only when its key is no longer reported as down, restoring what the
		/// matching KeyDown faded.
		/// </summary>
		private void ehKeyUp(KeyUpEventArgs ea)
		{
			bool ctrl = ea.CtrlKeyDown;
			bool shift = ea.ShiftKeyDown;

			if (!ctrl && _CTRLKeyIsDown)
			{
				_CTRLKeyIsDown = false;
				MakeOpaque();
			}

			if (!shift && _SHIFTKeyIsDown)
			{
				_SHIFTKeyIsDown = false;
				DevExpress.CodeRush.UserControls.CodePreviewWindowManager.MakeOpaque();
			}
		}

        public bool IsActive
        {
            get
            {
                return _IsActive;
            }
        }
		public bool HasSpecialItems
		{
			get{return this._HasSpecialItems;}
		}
        /// <summary>
        /// Specifies whether or not the menu will capture the default keyboard actions associated with a PopupMenu
        /// </summary>
        [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
        public bool HandleKeys
        {
            get { return _HandleKeys; }
        }

        /// <summary>
        /// Null items and items with empty captions sort first and compare equal to each other; the
        /// rest use culture-aware string.CompareTo, e.g. null &lt; "Add" &lt; "Remove".
        /// </summary>
        private class SmartTagItemByNameComparer : IComparer<ISmartTagItem>
        {
            #region IComparer<ISmartTagItem> Members

            public int Compare(ISmartTagItem x, ISmartTagItem y)
            {
                if (x == null || string.IsNullOrEmpty(x.Caption))
                {
                    if (y == null || string.IsNullOrEmpty(y.Caption))
                    {
                        return 0;
                    }

                    return -1;
                }

                if (y == null || string.IsNullOrEmpty(y.Caption))
                {
                    return 1;
                }

                return x.Caption.CompareTo(y.Caption);
            }

            #endregion
        }
	}
}
