/*
 * Defines a smart-tag provider whose content comes from event subscribers: menu items, popup
 * colours, content providers and availability are each obtained by raising an event and reading
 * the result from its event args. Items are reloaded on every request and each returned item gets
 * this provider as its owner. Showing and hiding are passed to the CodeRush.SmartTags service with
 * this provider as the only provider. The image members wrap a TransparentBitmap that pairs the
 * bitmap with the colour treated as transparent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.StructuralParser;
using System.ComponentModel;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.Utils.Design;

namespace DevExpress.CodeRush.Core {
    public abstract class SmartTagProviderBase : ProviderBase {
        public SmartTagProviderBase() {
        }

        /// <summary>
        /// Holds the array from the most recent load; ClearMenuItems resets it to null.
        /// </summary>
        private ISmartTagItem[] _SmartTagItems = null;
        private ISmartTagItem[] LoadSmartTagItems() {
            return LoadSmartTagItems(false);
        }
        /// <summary>
        /// Always raises the event again rather than returning the cached array.
        /// </summary>
        private ISmartTagItem[] LoadSmartTagItems(bool breakOnFirstAvailable) {
            _SmartTagItems = OnGetSmartTagItems(breakOnFirstAvailable);
            return _SmartTagItems;
        }

        /// <summary>
        /// Sets each item's owner so the item can refer back to this provider; a null or empty
        /// array is skipped.
        /// </summary>
        private void SetProvider(ISmartTagItem[] items) {
            if (items == null || items.Length == 0)
                return;
            foreach (ISmartTagItem item in items)
                item.Provider = this;
        }

        /// <summary>
        /// With no subscribers this returns an empty array; otherwise it returns whatever the
        /// handlers left in ea.Items. The flag is passed to handlers through the args.
        /// </summary>
        protected ISmartTagItem[] OnGetSmartTagItems(bool breakOnFirstAvailable) {
            if (GetSmartTagItems == null)
                return new ISmartTagItem[0];
            GetSmartTagItemsEventArgs ea = new GetSmartTagItemsEventArgs(breakOnFirstAvailable);
            GetSmartTagItems(this, ea);
            SetProvider(ea.Items);
            return ea.Items;
        }

        public event GetSmartTagItemsEventHandler GetSmartTagItems;
        public event GetSmartTagItemColorsEventHandler GetSmartTagItemColors;
        public event GetSmartTagContentProvidersEventHanldler GetSmartTagContentProviders;
        public event CheckSmartTagAvailabilityEventHandler CheckSmartTagAvailability;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public event CheckSmartTagAvailabilityAsyncEventHandler CheckSmartTagAvailabilityAsync;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public event CanShowInContextMenuEventHandler CanShowInContextMenu;
        public event EventHandler ContextMenuShow;
        public event EventHandler ContextMenuInvalidate;
        public event EventHandler ItemExecute;

        private int _MenuOrder;
        private bool _ShowInContextMenu;
        private bool _ShowInPopupMenu;

        public void ShowSmartTag() {
            CodeRush.SmartTags.ShowSmartTag(this);
        }

        /// <summary>
        /// Hides whatever smart tag the service is showing, since the call names no provider.
        /// </summary>
        public void HideSmartTag() {
            CodeRush.SmartTags.HideSmartTag();
        }

        public void ShowPopupMenu(Point location) {
            CodeRush.SmartTags.ShowPopupMenu(location, this);
        }

        public void ShowPopupMenu(Point location, bool showNotification) {
            CodeRush.SmartTags.ShowPopupMenu(location, this, showNotification);
        }

        public void HidePopupMenu() {
            CodeRush.SmartTags.HidePopupMenu();
        }

        /// <summary>
        /// Reloads all items and compares names case-sensitively; the first top-level match wins,
        /// and submenus are not searched.
        /// </summary>
        public ISmartTagItem GetItem(string name) {
            ISmartTagItem[] items = GetItems(false);
            if (items == null)
                return null;

            foreach (ISmartTagItem item in items) {
                if (string.Compare(item.Name, name, false) == 0)
                    return item;
            }
            return null;
        }

        public ISmartTagItem[] GetItems() {
            return GetItems(false);
        }

        public ISmartTagItem[] GetItems(bool breakOnFirstAvailable) {
            return LoadSmartTagItems(breakOnFirstAvailable);
        }

        /// <summary>
        /// Returns the colours left in the args; with no subscriber that is whatever the args hold
        /// by default.
        /// </summary>
        public SmartTagPopupMenuColors GetItemColors() {
            GetSmartTagItemColorsEventArgs ea = new GetSmartTagItemColorsEventArgs();
            if (GetSmartTagItemColors != null)
                GetSmartTagItemColors(this, ea);
            return ea.PopupMenuColors;
        }

        /// <summary>
        /// Returns null, not an empty sequence, when the provider is disabled or nobody handles the
        /// event.
        /// </summary>
        public IEnumerable<ContentProvider> GetAllContentProviders() {
            if (!Enabled)
                return null;
            if (GetSmartTagContentProviders == null)
                return null;
            GetSmartTagContentProvidersEventArgs ea = new GetSmartTagContentProvidersEventArgs();
            GetSmartTagContentProviders(this, ea);
            return ea.Providers;
        }

        /// <summary>
        /// Available when enabled and either no handler is attached or the handler returns true;
        /// with several bool-returning handlers attached, only the last one's result counts.
        /// </summary>
        public bool IsAvailable() {
            return this.Enabled && (CheckSmartTagAvailability == null ? true : CheckSmartTagAvailability(this, new EventArgs()));
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsAvailableAsync(AsyncAvailabilityEventArgs args) {
            return this.Enabled && (CheckSmartTagAvailabilityAsync == null ? true : CheckSmartTagAvailabilityAsync(this, args));
        }

        public void ClearMenuItems() {
            _SmartTagItems = null;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void OnContextMenuShow() {
            if (ContextMenuShow != null)
                ContextMenuShow(this, EventArgs.Empty);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void OnContextMenuInvalidate() {
            if (ContextMenuInvalidate != null)
                ContextMenuInvalidate(this, EventArgs.Empty);
        }

        /// <summary>
        /// Records the item as the last executed navigation or content provider before raising
        /// ItemExecute, whose sender is the item, not this provider.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void OnItemExecute(ISmartTagItem item) {
            if (item is NavigationProviderBase)
                CodeRush.Navigation.LastExecutedProvider = (NavigationProviderBase)item;
            else if (item is ContentProvider)
                CodeRush.Content.LastExecutedProvider = (ContentProvider)item;
            if (ItemExecute != null)
                ItemExecute(item, EventArgs.Empty);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool OnCanShowInContextMenu() {
            // Defaults to true when no handler decides.
            return CanShowInContextMenu == null ? true : CanShowInContextMenu(this, EventArgs.Empty);
        }

        public int MenuOrder {
            get { return _MenuOrder; }
            set {
                if (_MenuOrder == value)
                    return;
                _MenuOrder = value;
            }
        }

        public bool ShowInContextMenu {
            get { return _ShowInContextMenu; }
            set { _ShowInContextMenu = value; }
        }

        public bool ShowInPopupMenu {
            get { return _ShowInPopupMenu; }
            set { _ShowInPopupMenu = value; }
        }

        /// <summary>
        /// True only while an async availability handler is attached, which tells callers
        /// IsAvailableAsync has something to ask.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool SupportsAsyncMode {
            get { return CheckSmartTagAvailabilityAsync != null; }
        }

        #region Images
        [Description("Sets the bitmap image for this this provider. Action images are optional, but can be useful for displaying in the context menu.")]
        [Category("UI")]
        public virtual Bitmap Image {
            get {
                if (_Image == null)
                    return null;
                return _Image.Bitmap;
            }
            set {
                if (value == null) {
                    _Image = null;
                    return;
                }
                if (_Image == null) {
                    if (value != null)
                        _Image = new TransparentBitmap(value);
                }
                else
                    _Image.Bitmap = value;
            }
        }

        [Description("Sets the image background color for this provider. It is used to determine which color is to be treated as transparent in the bitmap assigned to the Image property.")]
        [Category("UI")]
        public virtual System.Drawing.Color ImageBackColor {
            get {
                if (_Image == null)
                    return Color.Empty;
                return _Image.TransparentColor;
            }
            set {
                if (value == Color.Empty && Image == null) {
                    _Image = null;
                    return;
                }
                if (_Image == null)
                    _Image = new TransparentBitmap(value);
                else
                    _Image.TransparentColor = value;
            }
        }

        /// <summary>
        /// Follows the WinForms designer Reset convention: clears only the transparent colour and
        /// keeps the bitmap.
        /// </summary>
        public void ResetImageBackColor() {
            if (_Image == null)
                return;
            _Image.TransparentColor = Color.Empty;
        }

        /// <summary>
        /// Also discards the transparent colour, since both live in the same object.
        /// </summary>
        public void ResetImage() {
            _Image = null;
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual TransparentBitmap TransparentBitmap {
            get {
                return _Image;
            }
        }

        private TransparentBitmap _Image;
        /// <summary>
        /// -1 means no index is selected, matching the DefaultValue attribute on ImageIndex.
        /// </summary>
        private int _ImageIndex = -1;
        [DefaultValue((string)null), TypeConverter(typeof(ImageCollectionImagesConverter))]
        [Browsable(false)]
        public object Images {
            get {
                return StructuralParser.SharedImages.Images16x16;
            }
        }

        [Editor(typeof(ImageIndexesEditor), typeof(System.Drawing.Design.UITypeEditor)), ImageList("Images"), DefaultValue(-1)]
        public int ImageIndex {
            get {
                return _ImageIndex;
            }
            set {
                _ImageIndex = value;
            }
        }
        #endregion
    }
}
