/*
 * A CodeRush plug-in that, while its enabled setting is on, adds a tile showing a code metric
 * value next to each method, property and event outside interfaces. InitializePlugIn registers one
 * color setting per applicable metric provider and hooks the editor's decoration and load events,
 * and FinalizePlugIn unhooks them. A toolbar action flips the enabled setting. Options or color
 * changes reload the settings, sync the toolbar button and redraw every adornment.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;

namespace CR_ShowMetrics
{
    [SuppressMessage("Microsoft.Performance", "CA1812")]
    public class ShowMetricPlugIn : StandardPlugIn
    {
        // DX-generated components
        private IContainer components = null;
        private DevExpress.CodeRush.Core.Action actToggleShowMetrics;

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline", Justification = "DX - required")]
        public ShowMetricPlugIn()
            {
            InitializeComponent();
            }

        public override void InitializePlugIn()
            {
            base.InitializePlugIn();
            RegisterMetricColors();
            // FinalizePlugIn removes these with new delegate instances, which works because
            // delegates compare equal when their target and method match.
            EventNexus.DecorateLanguageElement += new DecorateLanguageElementEventHandler(ehDecorateLanguageElement);
            EventNexus.ZenmeRixLoaded += new ZenmeRixLoadedEventHandler(ehZenmeRixLoaded);
            }

        public override void FinalizePlugIn()
            {
            EventNexus.DecorateLanguageElement -= new DecorateLanguageElementEventHandler(ehDecorateLanguageElement);
            EventNexus.ZenmeRixLoaded -= new ZenmeRixLoadedEventHandler(ehZenmeRixLoaded);
            base.FinalizePlugIn();
            }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
            {
            this.components = new System.ComponentModel.Container();
            this.actToggleShowMetrics = new DevExpress.CodeRush.Core.Action(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actToggleShowMetrics)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // actToggleShowMetrics
            // 
            this.actToggleShowMetrics.ActionName = "ToggleShowMetrics";
            this.actToggleShowMetrics.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.actToggleShowMetrics.ImageBackColor = System.Drawing.Color.Empty;
            this.actToggleShowMetrics.RegisterInVS = true;
            this.actToggleShowMetrics.ToolbarItem.ButtonIsPressed = false;
            this.actToggleShowMetrics.ToolbarItem.Caption = "Show Metrics";
            this.actToggleShowMetrics.ToolbarItem.Image = null;
            this.actToggleShowMetrics.ToolbarItem.ImageIndex = 178;
            this.actToggleShowMetrics.ToolbarItem.Index = 4;
            this.actToggleShowMetrics.ToolbarItem.PlaceIntoToolbar = true;
            this.actToggleShowMetrics.ToolbarItem.ToolbarName = "ZenmeRix Visualize";
            this.actToggleShowMetrics.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actToggleShowMetrics_Execute);
            this.actToggleShowMetrics.BeforeQueryStatus += new DevExpress.CodeRush.Core.QueryStatusEventHandler(this.actToggleShowMetrics_BeforeQueryStatus);
            // 
            // Events
            // 
            this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(ehOptionsChanged);
            this.TileVisualMouseDown += new DevExpress.CodeRush.Core.TileVisualMouseEventHandler(this.ehTileVisualMouseDown);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actToggleShowMetrics)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            }
        #endregion

        #region Color Settings
        private void RegisterMetricColors()
            {
            ColorSettingGroup group = new ColorSettingGroup("Metrics");
            foreach (ICodeMetricProvider cmp in CodeRush.Source.GetAllCodeMetricProviders())
                {
                // Providers that are null or rejected by Metric.CanApply get no color setting, so
                // the Metrics group lists only the metrics that can be shown.
                if (cmp == null || !Metric.CanApply(cmp))
                    continue;
                ColorSetting setting = new ColorSetting();
                setting.Name = cmp.Name;
                setting.DisplayName = cmp.DisplayName;
                setting.DefaultColor = Settings.DefaultColor;
                group.Items.Add(setting);
                }
            // The group's handlers are attached before RegisterExtension so they are in place once
            // the group is registered.
            group.Changed += new EventHandler<ColorSettingsChangedEventArgs>(ehColorsChanged);
            group.CollectDefaults += new EventHandler<CollectDefaultColorSettingsEventArgs>(ehCollectDefaults);
            group.PreparePreviewProvider += new EventHandler<PrepareColorSettingPreviewProviderEventArgs>(ehPreparePreviewProvider);
            group.RegisterExtension();
            }
        #endregion

        /// <summary>
        /// Shared by options and color changes: reloads the stored settings, makes the toolbar
        /// button's pressed state match Enabled, then redraws all adornments so tiles appear,
        /// vanish or recolor.
        /// </summary>
        private void ReLoadOptions()
            {
            Settings.Load();
            actToggleShowMetrics.ToolbarItem.ButtonIsPressed = Settings.Enabled;
            CodeRush.Adornments.RefreshAll();
            }

        /// <summary>
        /// On load, the settings are read and the button state synced, with no adornment refresh.
        /// </summary>
        private void ehZenmeRixLoaded(ZenmeRixLoadedEventArgs ea)
            {
            Settings.Load();
            actToggleShowMetrics.ToolbarItem.ButtonIsPressed = Settings.Enabled;
            }

        private void ehDecorateLanguageElement(object sender, DecorateLanguageElementEventArgs ea)
            {
            // While disabled, no tiles are added, so nothing is drawn.
            if (!Settings.Enabled)
                return;
            LanguageElement le = ea.LanguageElement;
            switch (le.ElementType)
                {
                // Handle methods, properties and events
                case LanguageElementType.Method:
                case LanguageElementType.Property:
                case LanguageElementType.Event:
                    // Skip members declared in interfaces
                    if (le.GetParentInterface() != null)
                        return;
                    if (le.ElementType == LanguageElementType.Event)
                        {
                        Event e = le as Event;
                        // Skip events without accessors
                        if (e == null || (e.AddMethod == null && e.RemoveMethod == null))
                            return;
                        }
                    SourceRange lineRange = le.Range;
                    int line = lineRange.Start.Line;
                    // Evaluate metric based on the entire element range
                    int metricVal = Metric.GetValue(le, lineRange);
                    string tileText = metricVal.ToString();
                    // Initially position tile at the beginning of the element's first line
                    MetricsDocumentTile tile = new MetricsDocumentTile(new DocPoint(line, 1), this, le);
                    tile.Object = tileText;
                    ea.AddAdornment(tile);
                    break;
                }
            }

        private void ehOptionsChanged(OptionsChangedEventArgs ea)
        {
            // Only a change to the Show Metrics options page triggers a reload; changes to other
            // pages are ignored.
            if (ea.OptionsPages.Contains(typeof(OptShowMetrics)))
                ReLoadOptions();
        }

        // Context menu for adornments
        private void ehTileVisualMouseDown(object sender, TileVisualMouseEventArgs ea)
        {
            // Only left clicks on a tile open the metrics menu; other buttons fall through to
            // default handling.
            if (ea.MouseArgs.Button != System.Windows.Forms.MouseButtons.Left)
                return;
            if (ea.Tile == null)
                return;
            MetricsMenu.Show(ea.Tile as MetricsTileVisual, ea.Tile.TextView);
            // Cancelling stops the click from also reaching the editor after the menu opens.
            ea.MouseArgs.Cancel = true;
        }

        private void actToggleShowMetrics_BeforeQueryStatus(QueryStatusEventArgs ea)
        {
            // Queried each time the action's state is needed, so the latched look always follows
            // Enabled.
            ea.Action.Latched = Settings.Enabled;
        }

        private void actToggleShowMetrics_Execute(ExecuteEventArgs ea)
        {
            Settings.Enabled = !Settings.Enabled;
            CodeRush.Adornments.RefreshAll();
            // Reloading the options page lets it show the new enabled state toggled from the
            // toolbar.
            CodeRush.Options.Reload(typeof(OptShowMetrics));
        }

        private void ehColorsChanged(object sender, ColorSettingsChangedEventArgs e)
        {
            ReLoadOptions();
        }

        private void ehCollectDefaults(object sender, CollectDefaultColorSettingsEventArgs e)
        {
            Settings.CollectUserDefaults(e);
        }

        private void ehPreparePreviewProvider(object sender, PrepareColorSettingPreviewProviderEventArgs e)
        {
            // Without the integrated options dialog there is no page to preview, so Provider stays
            // unset; the as cast also leaves it null if the page is not a preview provider.
            if (CodeRush.Options.IntegratedOptionsDialog == null)
                return;
            e.Provider = CodeRush.Options.IntegratedOptionsDialog.GetPreparedPage(OptShowMetrics.FullPath) as IColorSamplePreviewProvider;
        }

    }
}
