/*
 * Handles the user-facing events of the region-painting plugin. The toggle action flips
 * Options.Enabled, saves it and repaints. A double-click on one of this plugin's collapsed region
 * tiles expands the region. A mouse-down on an expanded start or end adornment in a non-GDI view
 * moves the caret into the directive. The decorate event passes non-empty region directives to
 * DrawRegion while painting is enabled, and option or color changes reload the settings. Every
 * handler reads the same Options object, which is loaded from storage on first use and replaced by
 * ReloadOptions.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.PlugInCore;
using System.Drawing;
using System.Threading;

namespace CR_Regions {
    // ZenmeRix-generated code...
    #region InitializePlugIn
    public partial class RegionsPlugIn : StandardPlugIn {
        /// <summary>
        /// Stays null until the first Options read or a ReloadOptions call fills it.
        /// </summary>
        RegionOptions _Options;

        /// <summary>
        /// Each look has a selected and an unselected variant; GetCollapsedDrawingObjects and
        /// GetExpandedDrawingObjects choose between them by whether the region start is inside the
        /// selection.
        /// </summary>
        Pen _SelCollapsedLinePen;
        Pen _CollapsedLinePen;
        Pen _SelExpandedLinePen;
        Pen _ExpandedLinePen;
        Brush _SelCollapsedFillBrush;
        Brush _CollapsedFillBrush;
        Brush _SelExpandedFillBrush;
        Brush _ExpandedFillBrush;
        Color _SelExpandedArrowColor;
        Color _ExpandedArrowColor;
        /// <summary>
        /// Loads the settings on first access only, and the using block disposes the storage once
        /// loading is done.
        /// </summary>
        RegionOptions Options {
            get {
                if (_Options == null)
                    using (DecoupledStorage storage = OptRegionPainting.Storage)
                        _Options = RegionOptions.Load(storage);
                return _Options;
            }
        }

        /// <summary>
        /// Filled from the active language by GetRegionKeyWords; ValidateRegionStartLine stops
        /// early while _StartKeyword is null.
        /// </summary>
        string _StartKeyword;
        string _EndKeyword;
        /// <summary>
        /// Set in InitializePlugIn; true when the host is Visual Studio 2012 or later.
        /// </summary>
        bool _RoundedRegions;
        #endregion

        private System.ComponentModel.IContainer components;
        private DevExpress.CodeRush.Core.Action actToggleRegionPainting;

        public RegionsPlugIn() {
            InitializeComponent();
        }

        #region InitializeComponent
        /// <summary>
        /// Wires the toggle action, the option-change event and the two tile mouse events; the
        /// BeginInit/EndInit pairs bracket the property setup.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.actToggleRegionPainting = new DevExpress.CodeRush.Core.Action(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actToggleRegionPainting)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // actToggleRegionPainting
            this.actToggleRegionPainting.ActionName = "ToggleRegionPainting";
            this.actToggleRegionPainting.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.actToggleRegionPainting.ImageBackColor = System.Drawing.Color.Empty;
            this.actToggleRegionPainting.RegisterInVS = true;
            this.actToggleRegionPainting.ToolbarItem.ButtonIsPressed = false;
            this.actToggleRegionPainting.ToolbarItem.Caption = "Region Painting";
            this.actToggleRegionPainting.ToolbarItem.Enabled = true;
            this.actToggleRegionPainting.ToolbarItem.Image = null;
            this.actToggleRegionPainting.ToolbarItem.ImageIndex = 176;
            this.actToggleRegionPainting.ToolbarItem.Index = 6;
            this.actToggleRegionPainting.ToolbarItem.PlaceIntoToolbar = true;
            this.actToggleRegionPainting.ToolbarItem.ToolbarName = "ZenmeRix Visualize";
            this.actToggleRegionPainting.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actToggleRegionPainting_Execute);
            this.actToggleRegionPainting.BeforeQueryStatus += new DevExpress.CodeRush.Core.QueryStatusEventHandler(this.actToggleRegionPainting_BeforeQueryStatus);
            this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.RegionsPlugIn_OptionsChanged);
            this.TileVisualDoubleClick += new DevExpress.CodeRush.Core.TileVisualMouseEventHandler(this.ehTileVisualDoubleClick);
            this.TileVisualMouseDown += new DevExpress.CodeRush.Core.TileVisualMouseEventHandler(this.ehTileVisualMouseDown);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actToggleRegionPainting)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion

        /// <summary>
        /// Keeps the command's latched state matching the current Enabled setting.
        /// </summary>
        private void actToggleRegionPainting_BeforeQueryStatus(QueryStatusEventArgs ea) {
            ea.Action.Latched = Options.Enabled;
        }

        /// <summary>
        /// The value is saved before the repaint, so the new state persists, and the refresh then
        /// adds or removes the painting at once.
        /// </summary>
        private void actToggleRegionPainting_Execute(ExecuteEventArgs ea) {
            Options.Enabled = !Options.Enabled;
            SaveSettings();
            CodeRush.Adornments.RefreshAll();
            CodeRush.TextViews.Refresh();
        }

        /// <summary>
        /// Acts only on this plugin's tiles over collapsed regions; setting Cancel stops the
        /// editor's own double-click handling once the region expands.
        /// </summary>
        private void ehTileVisualDoubleClick(object sender, DevExpress.CodeRush.Core.TileVisualMouseEventArgs ea) {
            if (!TileVisualIsOurs(ea.Tile)) return;
            RegionDirective region = ea.Tile.Object as RegionDirective;
            TextView textView = ea.Tile.TextView;
            if (region == null || textView == null)
                return;
            CollapsibleRegion collapsibleRegion = textView.TextDocument.GetCollapsibleRegion(region.Range);
            if (collapsibleRegion == null || collapsibleRegion.Expanded)
                return;
            collapsibleRegion.Expand();
            ea.MouseArgs.Cancel = true;
            if (textView.Selection.Exists)
                textView.Caret.MoveTo(region.Range.Start);
        }

        /// <summary>
        /// Only handles expanded start/end adornments of an expanded region in a non-GDI view.
        /// </summary>
        private void ehTileVisualMouseDown(object sender, DevExpress.CodeRush.Core.TileVisualMouseEventArgs ea) {
            ExpandedAdornment exa = ea.Tile as ExpandedAdornment;
            TextView view = ea.Tile.TextView;
            if (view == null || (view is IGdiTextView) || exa == null)
                return;

            RegionDirective region = ea.Tile.Object as RegionDirective;
            if (region == null)
                return;

            DevExpress.CodeRush.Core.CollapsibleRegion collapsibleRegion = view.TextDocument.GetCollapsibleRegion(region.Range);
            if (collapsibleRegion == null || !collapsibleRegion.Expanded)
                return;

            double textWidth = ea.Tile.CalculateGeometry().Bounds.Width;
            double x = ea.MouseArgs.ClientPoint.X;
            int midOffset = -1;
            SourceRange regionRange = region.Range;
            int topLine = regionRange.Start.Line;
            int offset = 1;
            // Maps the click's x position onto the characters from region start to name end, e.g.
            // start 4, name end 24 gives midOffset 20; a click at x 50 of width 100 gives ceil(10
            // + 4) = 14, clamped to at most 24.
            if (exa is ExpandedStartAdornment) {
                int midPoint = region.NameRange.End.Offset;
                regionRange = region.Range;
                midOffset = midPoint - regionRange.Start.Offset;
                double xPerWidth = x / textWidth * midOffset;
                regionRange = region.Range;
                offset = (int)Math.Ceiling(xPerWidth + regionRange.Start.Offset);
                if (offset > region.NameRange.End.Offset)
                    offset = region.NameRange.End.Offset;

                if (midOffset < 0)
                    return;
            } else {
                regionRange = region.Range;
                offset = regionRange.End.Offset;
                regionRange = region.Range;
                topLine = regionRange.End.Line;
            }
            ea.MouseArgs.Cancel = true;

            // The adornment is removed now, but the caret move is posted so it runs after the
            // current mouse event has finished.
            view.RemoveAdornment(exa);
            SynchronizationContext.Current.Post(
                state => {
                    view.Caret.MoveTo(topLine, offset);
                }, null);
        }

        /// <summary>
        /// Returns false for every region, so this check never skips painting.
        /// </summary>
        private bool ShouldSkipRegionPaintingOnFirstLine(RegionDirective region) {
            return false;
        }

        private void ehDecorateLanguageElement(object sender, DecorateLanguageElementEventArgs ea) {
            // Nothing is painted while painting is disabled or while a text expansion is in
            // progress.
            if (!Options.Enabled || CodeRush.TextExpansions.IsExpanding) return;
            var region = ea.LanguageElement as RegionDirective;
            if (region == null || region.Range.IsEmpty || ShouldSkipRegionPaintingOnFirstLine(region)) return;
            DrawRegion(ea, region);
        }

        private void RegionsPlugIn_OptionsChanged(OptionsChangedEventArgs e) {
            // Reloads only when this plugin's options page changed or a reload of all pages was
            // requested.
            if (e.OptionsPages.Contains(typeof(OptRegionPainting)) || e.OptionsPages.ReloadAll)
                ReloadOptions();
        }

        private void ehCollectDefaults(object sender, CollectDefaultColorSettingsEventArgs e) {
            RegionOptions.CollectDefaults(e);
        }

        private void ehChanged(object sender, ColorSettingsChangedEventArgs e) {
            ReloadOptions();
        }
    }
}
