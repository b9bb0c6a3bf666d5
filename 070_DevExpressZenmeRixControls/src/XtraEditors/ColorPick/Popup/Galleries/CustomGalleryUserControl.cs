/*
 * Builds the drop-down content of a color editor. It stacks five galleries top to bottom: an
 * automatic-color item, theme swatches, standard swatches, a recent-colors strip and a More Colors
 * item. It fills them from the owner's repository properties and raises ColorChanged when a color
 * is picked. Recent colors live in a circular buffer of up to 10 colors, seeded from the owner's
 * CustomColors. Before any height is reported, handles and layout are forced across the whole
 * top-level control tree, then the children are positioned by hand. Defining DEBUG keeps the
 * Debug.Assert checks on the designer's group and item counts compiled in.
 */
#define DEBUG

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraBars.Localization;
using DevExpress.ZenmeRix.Controls.XtraEditors.ColorPick.Picker;
using DevExpress.ZenmeRix.Controls.XtraEditors.ColorPickEditControl;
using DevExpress.ZenmeRix.Controls.XtraEditors.Popup;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using DevExpress.ZenmeRix.Controls.Utils;
namespace DevExpress.ZenmeRix.Controls.XtraEditors.ColorPick.Popup.Galleries {
    public class CustomGalleryUserControl : DevExpress.ZenmeRix.Controls.XtraEditors.XtraUserControl, DevExpress.ZenmeRix.Controls.XtraBars.ColorPick.Popup.IColorChoisable, DevExpress.ZenmeRix.Controls.XtraBars.ColorPick.Popup.IParentGalleryContainer {
        /// <summary>
        /// The order of steps matters: the buffer must exist before InitGalleries, whose final
        /// refresh reads it, and InitializeComponent must run first because it creates every
        /// gallery the Init methods touch. The owner is dereferenced here, so it cannot be null.
        /// </summary>
        public CustomGalleryUserControl(DevExpress.ZenmeRix.Controls.XtraEditors.Popup.IPopupColorEdit owner) {
            LockFocus = false;
            Owner = owner;
            ColorBuffer = new DevExpress.ZenmeRix.Controls.XtraBars.ColorPick.Popup.CircularBuffer(owner.Properties.CustomColors, MaxRecentColorsItemsCount);
            InitializeComponent();
            InitGalleries();
        }
        /// <summary>
        /// Each Init step parents its gallery to this control and sets captions, and the theme and
        /// standard steps also fill their swatches from Properties. The last call hides the recent
        /// strip or fills it from the buffer, depending on whether the buffer holds any color.
        /// </summary>
        protected virtual void InitGalleries() {
            InitAutomaticColorGallery();
            InitThemeColorsGallery();
            InitStandardColorsGallery();
            InitRecentColorsGallery();
            InitMoreColorsGallery();
            RefreshRecentColorsGallery();
        }
        /// <summary>
        /// True only while the More Colors dialog is open; the finally block in
        /// OnMoreColorsItemClick resets it even if the dialog throws.
        /// </summary>
        public bool LockFocus { get; private set; }
        protected DevExpress.ZenmeRix.Controls.XtraEditors.Popup.IPopupColorEdit Owner { get; private set; }
        protected DevExpress.ZenmeRix.Controls.XtraBars.ColorPick.Popup.CircularBuffer ColorBuffer { get; private set; }
        protected PopupColorBuilderEx ColorBuilder { get; private set; }
        protected DevExpress.ZenmeRix.Controls.XtraBars.ColorPick.Popup.SuperTipManager SuperTipManager { get; private set; }
        #region AutomaticColorGallery
        protected virtual void InitAutomaticColorGalleryCore() {
            AutoChoiseGalleryControl.SetParent(this);
            // The designer builds this gallery with exactly one group holding one item, and the
            // next line indexes that item directly.
            System.Diagnostics.Debug.Assert(AutoChoiseGalleryControl.Gallery.Groups.Count == 1 && AutoChoiseGalleryControl.Gallery.Groups[0].Items.Count == 1);
            DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.GalleryItem item = AutoChoiseGalleryControl.Gallery.Groups[0].Items[0];
            item.Caption = item.Hint = Properties.AutomaticColorButtonCaption;
        }
        protected virtual void InitAutomaticColorGallery() {
            InitAutomaticColorGalleryCore();
            // The automatic color is copied only when the owner's properties are a
            // RepositoryItemColorPickEdit; otherwise the gallery keeps the designer value
            // Color.Empty.
            if(Owner == null) return;
            DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemColorPickEdit cpEdit = Owner.Properties as DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemColorPickEdit;
            if(cpEdit == null) return;
            AutoChoiseGalleryControl.AutomaticColor = cpEdit.AutomaticColor;
        }
        #endregion
        #region ThemeColors
        protected virtual void InitThemeColorsGalleryCore() {
            ThemeColorsGallery.SetParent(this);
            System.Diagnostics.Debug.Assert(ThemeColorsGallery.Gallery.Groups.Count == 1);
            DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.GalleryItemGroup group = ThemeColorsGallery.Gallery.Groups[0];
            group.Caption = BarLocalizer.Active.GetLocalizedString(BarString.ColorPickPopupThemeColorsGroupCaption);
        }
        protected virtual void InitThemeColorsGallery() {
            InitThemeColorsGalleryCore();
            // One item is appended per matrix cell in ForEachItem order. RefreshGalleryItemsCore
            // later relies on this same order to match items to cells by index.
            Properties.ThemeColors.ForEachItem(delegate(Color color) {
                DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.GalleryItem item = ThemeColorsGallery.CreateItem(color);
                ThemeColorsGalleryGroup.Items.Add(item);
            });
        }
        protected virtual void RefreshThemeColorsGallery() {
            RefreshGalleryItemsCore(ThemeColorsGalleryGroup.Items, Properties.ThemeColors);
        }
        protected DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.GalleryItemGroup ThemeColorsGalleryGroup {
            get {
                return ThemeColorsGallery.Gallery.Groups[0];
            }
        }
        #endregion
        #region StandardColors
        protected virtual void InitStandardColorsGalleryCore() {
            StandardColorsGallery.SetParent(this);
            System.Diagnostics.Debug.Assert(StandardColorsGallery.Gallery.Groups.Count == 1);
            DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.GalleryItemGroup group = StandardColorsGallery.Gallery.Groups[0];
            group.Caption = BarLocalizer.Active.GetLocalizedString(BarString.ColorPickPopupStandardColorsGroupCaption);
        }
        protected DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.GalleryItemGroup StandardColorsGalleryGroup {
            get {
                return StandardColorsGallery.Gallery.Groups[0];
            }
        }

        protected virtual void InitStandardColorsGallery() {
            InitStandardColorsGalleryCore();
            Properties.StandardColors.ForEachItem(delegate(Color color) {
                DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.GalleryItem item = StandardColorsGallery.CreateItem(color);
                StandardColorsGalleryGroup.Items.Add(item);
            });
        }
        protected virtual void RefreshStandardColorsGallery() {
            RefreshGalleryItemsCore(StandardColorsGalleryGroup.Items, Properties.StandardColors);
        }
        #endregion
        /// <summary>
        /// Retags existing items in place, without adding or removing any. The Tag is the color
        /// that OnGalleryItemClick reads. Example: a dirty 60-cell matrix and 60 items give item i
        /// the i-th color and clear the flag. If the matrix grew to 70 cells, nothing changes and
        /// the matrix stays dirty.
        /// </summary>
        protected virtual void RefreshGalleryItemsCore(DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.GalleryItemCollection items, Matrix<Color> matrix) {
            if(matrix.Size != items.Count || !matrix.IsDirty) return;
            int i = 0;
            // i is captured by the lambda and advances once per callback, pairing the n-th
            // enumerated color with items[n].
            matrix.ForEachItem(color => items[i++].Tag = color);
            matrix.ResetDirtyFlag();
        }
        #region RecentColors
        protected virtual void InitRecentColorsGallery() {
            RecentColorsGalleryControl.SetParent(this);
            System.Diagnostics.Debug.Assert(RecentColorsGalleryControl.Gallery.Groups.Count == 1);
            DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.GalleryItemGroup group = RecentColorsGalleryControl.Gallery.Groups[0];
            group.Caption = BarLocalizer.Active.GetLocalizedString(BarString.ColorPickPopupRecentColorsGroupCaption);
        }
        #endregion
        #region MoreColors
        protected virtual void InitMoreColorsGallery() {
            MoreColorsChoiseGalleryControl.SetParent(this);
            System.Diagnostics.Debug.Assert(MoreColorsChoiseGalleryControl.Gallery.Groups.Count == 1 && MoreColorsChoiseGalleryControl.Gallery.Groups[0].Items.Count == 1);
            DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.GalleryItem item = MoreColorsChoiseGalleryControl.Gallery.Groups[0].Items[0];
            item.Caption = item.Hint = BarLocalizer.Active.GetLocalizedString(BarString.ColorPickPopupMoreColorsItemCaption);
        }
        #endregion
        #region RecentColorGallery
        protected virtual void RefreshRecentColorsGallery() {
            RefreshRecentColorGalleryVisibility();
            RefreshRecentColorGalleryContent();
        }
        /// <summary>
        /// Starts true, matching the designer, where the recent strip is visible. The setter
        /// touches Visible only on a real change.
        /// </summary>
        bool shouldUseRecentColorGallery = true;
        protected bool ShouldUseRecentColorGallery {
            get { return shouldUseRecentColorGallery; }
            set {
                if(shouldUseRecentColorGallery == value) return;
                shouldUseRecentColorGallery = value;
                RecentColorsGalleryControl.Visible = value;
            }
        }
        protected virtual void RefreshRecentColorGalleryVisibility() {
            // The strip is shown exactly when the buffer holds at least one color.
            ShouldUseRecentColorGallery = ColorBuffer.Count != 0;
        }
        protected virtual void RefreshRecentColorGalleryContent() {
            // With an empty buffer the old items are left in place, since the strip is hidden
            // anyway. With an unchanged buffer the repeated refreshes from
            // BeginBestSizeCalculation and OnPopupDropDown skip the rebuild.
            if(ColorBuffer.Count == 0 || !ColorBuffer.IsDirty) return;
            DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.GalleryItemGroup group = RecentColorsGalleryControl.Gallery.Groups[0];
            // A full rebuild in buffer enumeration order; the dirty flag is cleared afterwards so
            // the next refresh is a no-op until the buffer changes.
            group.Items.Clear();
            foreach(Color color in ColorBuffer) {
                DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.GalleryItem item = RecentColorsGalleryControl.CreateItem(color);
                group.Items.Add(item);
            }
            ColorBuffer.ResetDirtyFlag();
        }
        /// <summary>
        /// Matches the recent gallery's designer ColumnCount of 10, so a full buffer fills a single
        /// row.
        /// </summary>
        protected int MaxRecentColorsItemsCount { get { return 10; } }
        #endregion
        public DevExpress.ZenmeRix.Controls.XtraBars.ColorPick.Popup.SuperTipGalleryControl ThemeColorsGallery { get { return themeColorsGalleryControl; } }
        public DevExpress.ZenmeRix.Controls.XtraBars.ColorPick.Popup.SuperTipGalleryControl StandardColorsGallery { get { return standardColorsGalleryControl; } }
        public DevExpress.ZenmeRix.Controls.XtraBars.ColorPick.Popup.SuperTipGalleryControl RecentColorsGalleryControl { get { return recentColorsGalleryControl; } }
        public AutomaticColorCustomGalleryControl AutoChoiseGalleryControl { get { return autoChoiseGalleryControl; } }
        public DevExpress.ZenmeRix.Controls.XtraBars.ColorPick.Popup.ColorPickGalleryControlBase MoreColorsChoiseGalleryControl { get { return moreColorsGalleryControl; } }
        /// <summary>
        /// Shared by the automatic, theme, standard and recent galleries through the designer
        /// wiring. Each clicked item's Tag must hold a Color, or the unboxing cast throws.
        /// </summary>
        protected virtual void OnGalleryItemClick(object sender, DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.GalleryItemClickEventArgs e) {
            Color color = (Color)e.Item.Tag;
            OnColorChanged(new DevExpress.ZenmeRix.Controls.XtraBars.ColorPick.Popup.ColorChangedEventArgs(color));
        }
        /// <summary>
        /// This runs only when ShowColorDialog is set. The popup is closed before the modal dialog
        /// opens, and LockFocus is raised first. On OK the new color goes into the buffer, the
        /// recent strip is rebuilt, and then ColorChanged fires. Cancel changes nothing.
        /// </summary>
        protected virtual void OnMoreColorsItemClick(object sender, DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.GalleryItemClickEventArgs e) {
            if(!Owner.Properties.ShowColorDialog) return;
            try {
                LockFocus = true;
                using(FrmColorPicker colorPicker = new FrmColorPicker(Properties)) {
                    Owner.ClosePopup();
                    colorPicker.StartPosition = FormStartPosition.CenterScreen;
                    colorPicker.SelectedColor = GetColor();
                    if(colorPicker.ShowDialog() == DialogResult.OK) {
                        Color newColor = colorPicker.SelectedColor;
                        ColorBuffer.PushColor(newColor);
                        RefreshRecentColorsGallery();
                        OnColorChanged(new DevExpress.ZenmeRix.Controls.XtraBars.ColorPick.Popup.ColorChangedEventArgs(newColor));
                    }
                }
            } finally {
                LockFocus = false;
            }
        }
        /// <summary>
        /// An empty color has all ARGB components zero, so FromArgb(255, Color.Empty) seeds the
        /// dialog with opaque black instead of Empty.
        /// </summary>
        protected virtual Color GetColor() {
            if(Owner.Color.IsEmpty) return Color.FromArgb(255, Owner.Color);
            return Owner.Color;
        }
        /// <summary>
        /// Only group 0 is examined. All its items are unchecked first, so a miss leaves the
        /// gallery with nothing checked.
        /// </summary>
        protected virtual bool FindColorCore(DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.GalleryControl control, Color color) {
            DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.GalleryItemGroup group = control.Gallery.Groups[0];
            DevExpress.ZenmeRix.Controls.XtraBars.ColorPick.Popup.GalleryHelper.UncheckAllItems(group);
            DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.GalleryItem item = DevExpress.ZenmeRix.Controls.XtraBars.ColorPick.Popup.GalleryHelper.FindItem(group, color);
            if(item != null) item.Checked = true;
            return item != null;
        }
        /// <summary>
        /// The three calls do not short-circuit, so every gallery is unchecked and rechecked. A
        /// color present in both the theme and standard sets ends up checked in both. The result is
        /// true if any gallery matched. The automatic and More Colors galleries are not touched.
        /// </summary>
        public bool SelectColor(Color color) {
            bool result = false;
            result = FindColorCore(ThemeColorsGallery, color) ? true : result;
            result = FindColorCore(StandardColorsGallery, color) ? true : result;
            result = FindColorCore(RecentColorsGalleryControl, color) ? true : result;
            return result;
        }
        #region IColorChoisable implementation
        public void OnPageActivate() {
        }
        /// <summary>
        /// The recent strip's visibility is settled before sizing, so CalcBestHeight counts it only
        /// when the buffer is non-empty.
        /// </summary>
        public void BeginBestSizeCalculation() {
            RefreshRecentColorsGallery();
        }
        public int CalcBestWidth() {
            return 0;
        }
        /// <summary>
        /// The result is the plain sum of the children's heights, taken after forced layout. For
        /// example, heights of 32, 40, 24 and 32 give 128, or 152 when a 24-high recent strip is
        /// shown. bestWidth only sets the widths of the two single-item galleries.
        /// </summary>
        public int CalcBestHeight(int bestWidth) {
            ForceCreateViewInfo(bestWidth);
            int result = AutoChoiseGalleryControl.Height + ThemeColorsGallery.Height + StandardColorsGallery.Height + MoreColorsChoiseGalleryControl.Height;
            if(ShouldUseRecentColorGallery)
                result += RecentColorsGalleryControl.Height;
            return result;
        }
        /// <summary>
        /// Theme and standard swatches change only when their matrix is dirty and the same size as
        /// the item list.
        /// </summary>
        public void OnBeforeShowPopup() {
            RefreshThemeColorsGallery();
            RefreshStandardColorsGallery();
        }
        public void OnPopupDropDown() {
            RefreshRecentColorsGallery();
        }
        public event EventHandler<DevExpress.ZenmeRix.Controls.XtraBars.ColorPick.Popup.ColorChangedEventArgs> ColorChanged;
        /// <summary>
        /// Raising the event with no subscribers does nothing.
        /// </summary>
        protected virtual void OnColorChanged(DevExpress.ZenmeRix.Controls.XtraBars.ColorPick.Popup.ColorChangedEventArgs e) {
            if(ColorChanged != null)
                ColorChanged(this, e);
        }
        public void ProcessKeyDown(KeyEventArgs e) {
        }
        public void ProcessMouseWheel(MouseEventArgs e) {
        }
        /// <summary>
        /// Null when the owner's properties are some other repository item type.
        /// </summary>
        public RepositoryItemColorPickEdit Properties {
            get { return Owner.Properties as RepositoryItemColorPickEdit; }
        }
        #endregion
        #region CalculateControlsSize
        /// <summary>
        /// Handles and layout come first so that the auto-sized gallery heights are current. Only
        /// then are the children stacked using their Bottom values and the widths applied.
        /// </summary>
        protected virtual void ForceCreateViewInfo(int bestWidth) {
            ForceCreateViewInfoCore();
            CalcChildrensLocation();
            CalcChildrensSize(bestWidth);
        }
        protected virtual void ForceCreateViewInfoCore() {
            // Works from the topmost parent, so the whole window tree is laid out, not just this
            // control.
            ForceCreateHandles(ParentControl);
            ForceRefresh(ParentControl);
        }
        /// <summary>
        /// Each child starts at the previous one's Bottom with no gap, overriding the designer
        /// locations. For example, an automatic item 32 high puts the theme gallery at y=32. A
        /// hidden recent strip is still positioned, but More Colors then follows the standard
        /// gallery directly.
        /// </summary>
        protected virtual void CalcChildrensLocation() {
            AutoChoiseGalleryControl.Location = new Point(0, 0);
            ThemeColorsGallery.Location = new Point(0, AutoChoiseGalleryControl.Bottom);
            StandardColorsGallery.Location = new Point(0, ThemeColorsGallery.Bottom);
            RecentColorsGalleryControl.Location = new Point(0, StandardColorsGallery.Bottom);
            int stdColorsBottom = ShouldUseRecentColorGallery ? RecentColorsGalleryControl.Bottom : StandardColorsGallery.Bottom;
            MoreColorsChoiseGalleryControl.Location = new Point(0, stdColorsBottom);
        }
        /// <summary>
        /// Only the two single-column text items are stretched; the swatch galleries keep the
        /// widths they got from their own layout.
        /// </summary>
        protected virtual void CalcChildrensSize(int bestWidth) {
            AutoChoiseGalleryControl.Width = bestWidth;
            MoreColorsChoiseGalleryControl.Width = bestWidth;
        }
        /// <summary>
        /// PerformLayout followed by Refresh, which repaints at once, is applied to every control
        /// in the tree.
        /// </summary>
        protected void ForceRefresh(Control parent) {
            DevExpress.ZenmeRix.Controls.XtraBars.ColorPick.Popup.LayoutHelper.ProcessControlsTree(parent, delegate(Control control) {
                control.PerformLayout();
                control.Refresh();
            });
        }
        /// <summary>
        /// Reading Handle forces the native window to be created; the value itself is discarded.
        /// </summary>
        protected void ForceCreateHandles(Control parent) {
            DevExpress.ZenmeRix.Controls.XtraBars.ColorPick.Popup.LayoutHelper.ProcessControlsTree(parent, delegate(Control control) {
                IntPtr handle = control.Handle;
            });
        }
        protected Control ParentControl { get { return DevExpress.ZenmeRix.Controls.XtraBars.ColorPick.Popup.LayoutHelper.FindTopParent(this); } }
        #endregion
        #region Designer
        /// <summary>
        /// Owns imageCollection1 and is disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private AutomaticColorCustomGalleryControl autoChoiseGalleryControl;
        private DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.GalleryControlClient galleryControlClient1;
        private DevExpress.ZenmeRix.Controls.Utils.ImageCollection imageCollection1;
        private ThemeColorsCutomGalleryControl themeColorsGalleryControl;
        private DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.GalleryControlClient galleryControlClient2;
        private StandardColorsCutomGalleryControl standardColorsGalleryControl;
        private DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.GalleryControlClient galleryControlClient3;
        private MoreColorsCustomGalleryControl moreColorsGalleryControl;
        private DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.GalleryControlClient galleryControlClient4;
        private RecentColorsCutomGalleryControl recentColorsGalleryControl;
        private DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.GalleryControlClient galleryControlClient5;
        protected override void Dispose(bool disposing) {
            if(disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Designer setup. Every gallery except More Colors routes clicks to OnGalleryItemClick,
        /// while More Colors goes to OnMoreColorsItemClick. The automatic and More Colors galleries
        /// are single-column text items sharing one image collection. The locations set here are
        /// replaced by CalcChildrensLocation.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.GalleryItemGroup galleryItemGroup1 = new DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.GalleryItemGroup();
            DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.GalleryItem galleryItem1 = new DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.GalleryItem();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomGalleryUserControl));
            DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.GalleryItemGroup galleryItemGroup2 = new DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.GalleryItemGroup();
            DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.GalleryItemGroup galleryItemGroup3 = new DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.GalleryItemGroup();
            DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.GalleryItemGroup galleryItemGroup4 = new DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.GalleryItemGroup();
            DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.GalleryItem galleryItem2 = new DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.GalleryItem();
            DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.GalleryItemGroup galleryItemGroup5 = new DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.GalleryItemGroup();
            this.autoChoiseGalleryControl = new AutomaticColorCustomGalleryControl();
            this.galleryControlClient1 = new DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.GalleryControlClient();
            this.imageCollection1 = new DevExpress.ZenmeRix.Controls.Utils.ImageCollection(this.components);
            this.themeColorsGalleryControl = new ThemeColorsCutomGalleryControl();
            this.galleryControlClient2 = new DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.GalleryControlClient();
            this.standardColorsGalleryControl = new StandardColorsCutomGalleryControl();
            this.galleryControlClient3 = new DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.GalleryControlClient();
            this.moreColorsGalleryControl = new MoreColorsCustomGalleryControl();
            this.galleryControlClient4 = new DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.GalleryControlClient();
            this.recentColorsGalleryControl = new RecentColorsCutomGalleryControl();
            this.galleryControlClient5 = new DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.GalleryControlClient();
            ((System.ComponentModel.ISupportInitialize)(this.autoChoiseGalleryControl)).BeginInit();
            this.autoChoiseGalleryControl.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imageCollection1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.themeColorsGalleryControl)).BeginInit();
            this.themeColorsGalleryControl.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.standardColorsGalleryControl)).BeginInit();
            this.standardColorsGalleryControl.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.moreColorsGalleryControl)).BeginInit();
            this.moreColorsGalleryControl.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.recentColorsGalleryControl)).BeginInit();
            this.recentColorsGalleryControl.SuspendLayout();
            this.SuspendLayout();
            // 
            // autoChoiseGalleryControl
            // 
            this.autoChoiseGalleryControl.AutomaticColor = System.Drawing.Color.Empty;
            this.autoChoiseGalleryControl.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
            this.autoChoiseGalleryControl.Controls.Add(this.galleryControlClient1);
            this.autoChoiseGalleryControl.DesignGalleryGroupIndex = 0;
            this.autoChoiseGalleryControl.DesignGalleryItemIndex = 0;
            this.autoChoiseGalleryControl.Gallery.Appearance.ItemCaptionAppearance.Disabled.Options.UseFont = true;
            this.autoChoiseGalleryControl.Gallery.Appearance.ItemCaptionAppearance.Disabled.Options.UseTextOptions = true;
            this.autoChoiseGalleryControl.Gallery.Appearance.ItemCaptionAppearance.Disabled.TextOptions.HAlignment = DevExpress.ZenmeRix.Controls.Utils.HorzAlignment.Near;
            this.autoChoiseGalleryControl.Gallery.Appearance.ItemCaptionAppearance.Disabled.TextOptions.VAlignment = DevExpress.ZenmeRix.Controls.Utils.VertAlignment.Center;
            this.autoChoiseGalleryControl.Gallery.Appearance.ItemCaptionAppearance.Hovered.Options.UseFont = true;
            this.autoChoiseGalleryControl.Gallery.Appearance.ItemCaptionAppearance.Hovered.Options.UseTextOptions = true;
            this.autoChoiseGalleryControl.Gallery.Appearance.ItemCaptionAppearance.Hovered.TextOptions.HAlignment = DevExpress.ZenmeRix.Controls.Utils.HorzAlignment.Near;
            this.autoChoiseGalleryControl.Gallery.Appearance.ItemCaptionAppearance.Hovered.TextOptions.VAlignment = DevExpress.ZenmeRix.Controls.Utils.VertAlignment.Center;
            this.autoChoiseGalleryControl.Gallery.Appearance.ItemCaptionAppearance.Normal.Options.UseFont = true;
            this.autoChoiseGalleryControl.Gallery.Appearance.ItemCaptionAppearance.Normal.Options.UseTextOptions = true;
            this.autoChoiseGalleryControl.Gallery.Appearance.ItemCaptionAppearance.Normal.TextOptions.HAlignment = DevExpress.ZenmeRix.Controls.Utils.HorzAlignment.Near;
            this.autoChoiseGalleryControl.Gallery.Appearance.ItemCaptionAppearance.Normal.TextOptions.VAlignment = DevExpress.ZenmeRix.Controls.Utils.VertAlignment.Center;
            this.autoChoiseGalleryControl.Gallery.Appearance.ItemCaptionAppearance.Pressed.Options.UseFont = true;
            this.autoChoiseGalleryControl.Gallery.Appearance.ItemCaptionAppearance.Pressed.Options.UseTextOptions = true;
            this.autoChoiseGalleryControl.Gallery.Appearance.ItemCaptionAppearance.Pressed.TextOptions.HAlignment = DevExpress.ZenmeRix.Controls.Utils.HorzAlignment.Near;
            this.autoChoiseGalleryControl.Gallery.Appearance.ItemCaptionAppearance.Pressed.TextOptions.VAlignment = DevExpress.ZenmeRix.Controls.Utils.VertAlignment.Center;
            this.autoChoiseGalleryControl.Gallery.AutoFitColumns = false;
            this.autoChoiseGalleryControl.Gallery.AutoSize = DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.GallerySizeMode.Vertical;
            this.autoChoiseGalleryControl.Gallery.ColumnCount = 1;
            this.autoChoiseGalleryControl.Gallery.DistanceItemImageToText = 10;
            galleryItemGroup1.Items.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.GalleryItem[] {
            galleryItem1});
            this.autoChoiseGalleryControl.Gallery.Groups.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.GalleryItemGroup[] {
            galleryItemGroup1});
            this.autoChoiseGalleryControl.Gallery.Images = this.imageCollection1;
            this.autoChoiseGalleryControl.Gallery.ImageSize = new System.Drawing.Size(14, 14);
            this.autoChoiseGalleryControl.Gallery.ItemImageLocation = DevExpress.ZenmeRix.Controls.Utils.Locations.Left;
            this.autoChoiseGalleryControl.Gallery.ShowGroupCaption = false;
            this.autoChoiseGalleryControl.Gallery.ShowItemText = true;
            this.autoChoiseGalleryControl.Gallery.ShowScrollBar = DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.Gallery.ShowScrollBar.Hide;
            this.autoChoiseGalleryControl.Gallery.StretchItems = true;
            this.autoChoiseGalleryControl.Gallery.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.GalleryItemClickEventHandler(this.OnGalleryItemClick);
            this.autoChoiseGalleryControl.Location = new System.Drawing.Point(0, 0);
            this.autoChoiseGalleryControl.Margin = new System.Windows.Forms.Padding(0, 2, 0, 2);
            this.autoChoiseGalleryControl.Name = "autoChoiseGalleryControl";
            this.autoChoiseGalleryControl.Size = new System.Drawing.Size(92, 32);
            this.autoChoiseGalleryControl.TabIndex = 1;
            this.autoChoiseGalleryControl.Text = "galleryControl1";
            // 
            // galleryControlClient1
            // 
            this.galleryControlClient1.GalleryControl = this.autoChoiseGalleryControl;
            this.galleryControlClient1.Location = new System.Drawing.Point(1, 1);
            this.galleryControlClient1.Size = new System.Drawing.Size(90, 30);
            // 
            // imageCollection1
            // 
            this.imageCollection1.ImageStream = ((DevExpress.ZenmeRix.Controls.Utils.ImageCollectionStreamer)(resources.GetObject("imageCollection1.ImageStream")));
            this.imageCollection1.Images.SetKeyName(0, "Palette.png");
            // 
            // themeColorsGalleryControl
            // 
            this.themeColorsGalleryControl.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
            this.themeColorsGalleryControl.Controls.Add(this.galleryControlClient2);
            this.themeColorsGalleryControl.DesignGalleryGroupIndex = 0;
            this.themeColorsGalleryControl.DesignGalleryItemIndex = 0;
            this.themeColorsGalleryControl.Gallery.AutoFitColumns = false;
            this.themeColorsGalleryControl.Gallery.AutoSize = DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.GallerySizeMode.Both;
            this.themeColorsGalleryControl.Gallery.ColumnCount = 10;
            this.themeColorsGalleryControl.Gallery.DrawImageBackground = false;
            this.themeColorsGalleryControl.Gallery.Groups.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.GalleryItemGroup[] {
            galleryItemGroup2});
            this.themeColorsGalleryControl.Gallery.ImageSize = new System.Drawing.Size(16, 15);
            this.themeColorsGalleryControl.Gallery.ShowScrollBar = DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.Gallery.ShowScrollBar.Hide;
            this.themeColorsGalleryControl.Gallery.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.GalleryItemClickEventHandler(this.OnGalleryItemClick);
            this.themeColorsGalleryControl.Location = new System.Drawing.Point(0, 40);
            this.themeColorsGalleryControl.Margin = new System.Windows.Forms.Padding(0, 2, 0, 2);
            this.themeColorsGalleryControl.Name = "themeColorsGalleryControl";
            this.themeColorsGalleryControl.Size = new System.Drawing.Size(102, 40);
            this.themeColorsGalleryControl.TabIndex = 2;
            this.themeColorsGalleryControl.Text = "galleryControl2";
            // 
            // galleryControlClient2
            // 
            this.galleryControlClient2.GalleryControl = this.themeColorsGalleryControl;
            this.galleryControlClient2.Location = new System.Drawing.Point(1, 1);
            this.galleryControlClient2.Size = new System.Drawing.Size(100, 38);
            // 
            // standardColorsGalleryControl
            // 
            this.standardColorsGalleryControl.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
            this.standardColorsGalleryControl.Controls.Add(this.galleryControlClient3);
            this.standardColorsGalleryControl.DesignGalleryGroupIndex = 0;
            this.standardColorsGalleryControl.DesignGalleryItemIndex = 0;
            this.standardColorsGalleryControl.Gallery.AutoFitColumns = false;
            this.standardColorsGalleryControl.Gallery.AutoSize = DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.GallerySizeMode.Both;
            this.standardColorsGalleryControl.Gallery.ColumnCount = 10;
            this.standardColorsGalleryControl.Gallery.DrawImageBackground = false;
            this.standardColorsGalleryControl.Gallery.Groups.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.GalleryItemGroup[] {
            galleryItemGroup3});
            this.standardColorsGalleryControl.Gallery.ImageSize = new System.Drawing.Size(16, 15);
            this.standardColorsGalleryControl.Gallery.ShowScrollBar = DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.Gallery.ShowScrollBar.Hide;
            this.standardColorsGalleryControl.Gallery.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.GalleryItemClickEventHandler(this.OnGalleryItemClick);
            this.standardColorsGalleryControl.Location = new System.Drawing.Point(0, 89);
            this.standardColorsGalleryControl.Margin = new System.Windows.Forms.Padding(0, 2, 0, 2);
            this.standardColorsGalleryControl.Name = "standardColorsGalleryControl";
            this.standardColorsGalleryControl.Size = new System.Drawing.Size(102, 24);
            this.standardColorsGalleryControl.TabIndex = 3;
            this.standardColorsGalleryControl.Text = "galleryControl3";
            // 
            // galleryControlClient3
            // 
            this.galleryControlClient3.GalleryControl = this.standardColorsGalleryControl;
            this.galleryControlClient3.Location = new System.Drawing.Point(1, 1);
            this.galleryControlClient3.Size = new System.Drawing.Size(100, 22);
            // 
            // moreColorsGalleryControl
            // 
            this.moreColorsGalleryControl.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
            this.moreColorsGalleryControl.Controls.Add(this.galleryControlClient4);
            this.moreColorsGalleryControl.DesignGalleryGroupIndex = 0;
            this.moreColorsGalleryControl.DesignGalleryItemIndex = 0;
            this.moreColorsGalleryControl.Gallery.Appearance.ItemCaptionAppearance.Disabled.Options.UseFont = true;
            this.moreColorsGalleryControl.Gallery.Appearance.ItemCaptionAppearance.Disabled.Options.UseTextOptions = true;
            this.moreColorsGalleryControl.Gallery.Appearance.ItemCaptionAppearance.Disabled.TextOptions.HAlignment = DevExpress.ZenmeRix.Controls.Utils.HorzAlignment.Near;
            this.moreColorsGalleryControl.Gallery.Appearance.ItemCaptionAppearance.Disabled.TextOptions.VAlignment = DevExpress.ZenmeRix.Controls.Utils.VertAlignment.Center;
            this.moreColorsGalleryControl.Gallery.Appearance.ItemCaptionAppearance.Hovered.Options.UseFont = true;
            this.moreColorsGalleryControl.Gallery.Appearance.ItemCaptionAppearance.Hovered.Options.UseTextOptions = true;
            this.moreColorsGalleryControl.Gallery.Appearance.ItemCaptionAppearance.Hovered.TextOptions.HAlignment = DevExpress.ZenmeRix.Controls.Utils.HorzAlignment.Near;
            this.moreColorsGalleryControl.Gallery.Appearance.ItemCaptionAppearance.Hovered.TextOptions.VAlignment = DevExpress.ZenmeRix.Controls.Utils.VertAlignment.Center;
            this.moreColorsGalleryControl.Gallery.Appearance.ItemCaptionAppearance.Normal.Options.UseFont = true;
            this.moreColorsGalleryControl.Gallery.Appearance.ItemCaptionAppearance.Normal.Options.UseTextOptions = true;
            this.moreColorsGalleryControl.Gallery.Appearance.ItemCaptionAppearance.Normal.TextOptions.HAlignment = DevExpress.ZenmeRix.Controls.Utils.HorzAlignment.Near;
            this.moreColorsGalleryControl.Gallery.Appearance.ItemCaptionAppearance.Normal.TextOptions.VAlignment = DevExpress.ZenmeRix.Controls.Utils.VertAlignment.Center;
            this.moreColorsGalleryControl.Gallery.Appearance.ItemCaptionAppearance.Pressed.Options.UseFont = true;
            this.moreColorsGalleryControl.Gallery.Appearance.ItemCaptionAppearance.Pressed.Options.UseTextOptions = true;
            this.moreColorsGalleryControl.Gallery.Appearance.ItemCaptionAppearance.Pressed.TextOptions.HAlignment = DevExpress.ZenmeRix.Controls.Utils.HorzAlignment.Near;
            this.moreColorsGalleryControl.Gallery.Appearance.ItemCaptionAppearance.Pressed.TextOptions.VAlignment = DevExpress.ZenmeRix.Controls.Utils.VertAlignment.Center;
            this.moreColorsGalleryControl.Gallery.AutoFitColumns = false;
            this.moreColorsGalleryControl.Gallery.AutoSize = DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.GallerySizeMode.Vertical;
            this.moreColorsGalleryControl.Gallery.ColumnCount = 1;
            this.moreColorsGalleryControl.Gallery.DistanceItemImageToText = 10;
            galleryItemGroup4.Caption = "More Colors...";
            galleryItem2.ImageIndex = 0;
            galleryItemGroup4.Items.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.GalleryItem[] {
            galleryItem2});
            this.moreColorsGalleryControl.Gallery.Groups.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.GalleryItemGroup[] {
            galleryItemGroup4});
            this.moreColorsGalleryControl.Gallery.Images = this.imageCollection1;
            this.moreColorsGalleryControl.Gallery.ImageSize = new System.Drawing.Size(16, 16);
            this.moreColorsGalleryControl.Gallery.ItemImageLocation = DevExpress.ZenmeRix.Controls.Utils.Locations.Left;
            this.moreColorsGalleryControl.Gallery.ShowGroupCaption = false;
            this.moreColorsGalleryControl.Gallery.ShowItemText = true;
            this.moreColorsGalleryControl.Gallery.ShowScrollBar = DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.Gallery.ShowScrollBar.Hide;
            this.moreColorsGalleryControl.Gallery.StretchItems = true;
            this.moreColorsGalleryControl.Gallery.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.GalleryItemClickEventHandler(this.OnMoreColorsItemClick);
            this.moreColorsGalleryControl.Location = new System.Drawing.Point(0, 151);
            this.moreColorsGalleryControl.Margin = new System.Windows.Forms.Padding(0, 2, 0, 2);
            this.moreColorsGalleryControl.Name = "moreColorsGalleryControl";
            this.moreColorsGalleryControl.Size = new System.Drawing.Size(115, 32);
            this.moreColorsGalleryControl.TabIndex = 4;
            this.moreColorsGalleryControl.Text = "galleryControl4";
            // 
            // galleryControlClient4
            // 
            this.galleryControlClient4.GalleryControl = this.moreColorsGalleryControl;
            this.galleryControlClient4.Location = new System.Drawing.Point(1, 1);
            this.galleryControlClient4.Size = new System.Drawing.Size(113, 30);
            // 
            // recentColorsGalleryControl
            // 
            this.recentColorsGalleryControl.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
            this.recentColorsGalleryControl.Controls.Add(this.galleryControlClient5);
            this.recentColorsGalleryControl.DesignGalleryGroupIndex = 0;
            this.recentColorsGalleryControl.DesignGalleryItemIndex = 0;
            this.recentColorsGalleryControl.Gallery.AutoFitColumns = false;
            this.recentColorsGalleryControl.Gallery.AutoSize = DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.GallerySizeMode.Vertical;
            this.recentColorsGalleryControl.Gallery.ColumnCount = 10;
            this.recentColorsGalleryControl.Gallery.DrawImageBackground = false;
            this.recentColorsGalleryControl.Gallery.Groups.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.GalleryItemGroup[] {
            galleryItemGroup5});
            this.recentColorsGalleryControl.Gallery.ImageSize = new System.Drawing.Size(16, 15);
            this.recentColorsGalleryControl.Gallery.ShowScrollBar = DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.Gallery.ShowScrollBar.Hide;
            this.recentColorsGalleryControl.Gallery.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.GalleryItemClickEventHandler(this.OnGalleryItemClick);
            this.recentColorsGalleryControl.Location = new System.Drawing.Point(0, 120);
            this.recentColorsGalleryControl.Margin = new System.Windows.Forms.Padding(0, 2, 0, 2);
            this.recentColorsGalleryControl.Name = "recentColorsGalleryControl";
            this.recentColorsGalleryControl.Size = new System.Drawing.Size(102, 24);
            this.recentColorsGalleryControl.TabIndex = 5;
            this.recentColorsGalleryControl.Text = "galleryControl1";
            // 
            // galleryControlClient5
            // 
            this.galleryControlClient5.GalleryControl = this.recentColorsGalleryControl;
            this.galleryControlClient5.Location = new System.Drawing.Point(1, 1);
            this.galleryControlClient5.Size = new System.Drawing.Size(100, 22);
            // 
            // CustomGalleryUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.moreColorsGalleryControl);
            this.Controls.Add(this.recentColorsGalleryControl);
            this.Controls.Add(this.standardColorsGalleryControl);
            this.Controls.Add(this.themeColorsGalleryControl);
            this.Controls.Add(this.autoChoiseGalleryControl);
            this.Name = "CustomGalleryUserControl";
            this.Size = new System.Drawing.Size(292, 300);
            ((System.ComponentModel.ISupportInitialize)(this.autoChoiseGalleryControl)).EndInit();
            this.autoChoiseGalleryControl.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.imageCollection1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.themeColorsGalleryControl)).EndInit();
            this.themeColorsGalleryControl.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.standardColorsGalleryControl)).EndInit();
            this.standardColorsGalleryControl.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.moreColorsGalleryControl)).EndInit();
            this.moreColorsGalleryControl.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.recentColorsGalleryControl)).EndInit();
            this.recentColorsGalleryControl.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
