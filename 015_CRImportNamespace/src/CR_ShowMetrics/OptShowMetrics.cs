/*
 * Gives the user an options page to switch metric display on or off, choose which metric is shown,
 * place it left or right of the declaration, make it clickable, and set a colour and opacity for
 * each metric. PreparePage reads the flags and per-metric opacities from storage, fills the list
 * with applicable metric providers and registers each one's ColorSetting. CommitChanges writes
 * these back and commits the colours; CancelChanges and RestoreDefaults undo or reset them. The
 * list, colour swatch, opacity trackbar and preview label share two hashtables keyed by metric
 * name. The _UpdatingColors and _EventDisabled flags stop control change events and the global
 * colour-change event from writing back into each other, and a hidden quick-setting check box
 * reads and writes only the Enabled flag.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.ZenmeRix.Controls.Utils;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.UserControls;
using DevExpress.CodeRush.Extensions;

using DevExpress.ZenmeRix.Controls.Data;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.Utils.Drawing;
using DevExpress.ZenmeRix.Controls.XtraEditors.ViewInfo;

namespace CR_ShowMetrics
{
  /// <summary>
  /// GetPreview, near the end, supplies the IColorSamplePreviewProvider side of this page.
  /// </summary>
  [QuickSettingsSupportedAttribute]
  public class OptShowMetrics : OptionsPage, IColorSamplePreviewProvider
  {
    #region Members
    /// <summary>
    /// Holds unsaved per-metric alpha values (boxed ints) keyed by metric Name; GetOpacity falls
    /// back to Settings.DefaultOpacity for names not present.
    /// </summary>
    private Hashtable _Opacity = new Hashtable();
    /// <summary>
    /// Holds ColorSetting objects keyed by metric Name, each added once by PrepareSetting; colour
    /// edits go straight into these objects, which are later committed, cancelled or restored as a
    /// group.
    /// </summary>
    private Hashtable _ColorSettings = new Hashtable();

    private const string STR_Preferences = "Preferences";
    private const string STR_Enabled = "Enabled";
    /// <summary>
    /// Per-metric opacity is stored under this key joined to the metric name, e.g. "Opacity." plus
    /// the metric's Name.
    /// </summary>
    private const string STR_Opacity = "Opacity";
    private const string STR_Color = "Color";
    private const string STR_Metric = "Metric";
    /// <summary>
    /// Pixel inset applied to both the metric name and the sample text so they don't touch the
    /// separator lines.
    /// </summary>
    private const int INT_TextOffset = 2;
    /// <summary>
    /// Drawn in every row's sample cell and measured once to size that cell.
    /// </summary>
    private const string STR_Sample = "sample";
    private const string STR_ClickableMetrics = "ClickableMetrics";
    private const string STR_OnRight = "OnRight";

    /// <summary>
    /// Name of the metric marked with the icon in the list and saved under the Metric key.
    /// </summary>
    private string _MetricToShow;
    /// <summary>
    /// Stays 0 until the first row is drawn, then holds the measured sample width plus 4 px; while
    /// it is 0, GetSampleRect returns the whole item rectangle.
    /// </summary>
    private int _SampleWidth;
    /// <summary>
    /// Set while the page itself loads or resets controls, so the swatch, trackbar and selection
    /// handlers skip writing those values back into the settings.
    /// </summary>
    private bool _UpdatingColors;
    /// <summary>
    /// Set while this page changes a ColorSetting, so ehColorSettingsChanged ignores the change the
    /// page made itself.
    /// </summary>
    private bool _EventDisabled;
    #endregion

    #region Constructor
    public OptShowMetrics()
    {
      InitializeComponent();
      // Must follow InitializeComponent, because lstMetrics is only created there.
      lstMetrics.FixItemHeight();
    }
    #endregion

    #region Controls

    private ColorSwatch clrTextColor;
    private Label lblOpaque;
    private Label lblTransparent;
    private Label lblOpacity;
    
    private Panel pnlPreview;
    private Label lblSampleText;
    private CheckEdit chkEnabled;
    private TrackBarControl trkOpacity;
    private Label lblColor;
    private Label lblShow;
    private ListBoxControl lstMetrics;
    private ContextMenu ctxMenu;
    private MenuItem itemUseColorForAll;
    private Label lblPositionMetric;
    private CheckEdit rbnLeft;
    private CheckEdit rbnRight;
    private CheckEdit chkClickableMetrics;
    private CheckEdit chkQuickMetricsEnabled;
    private IContainer components;
    #endregion

    #region Plug-in Handlers
    protected override void Initialize()
    {
      base.Initialize();
      this.InitializeQuickSettings();
      // Dispose removes this handler again.
      EventNexus.ColorSettingsChanged += ehColorSettingsChanged;
    }

    private void InitializeQuickSettings()
    {
      // The hidden chkQuickMetricsEnabled is the visualizer; all three handlers below touch only
      // the Enabled flag, never the colours or metric choice.
      QuickSettingProvider = new OptionsPageQuickSettingProvider();      
      QuickSettingProvider.SettingVisualizer = chkQuickMetricsEnabled;
      QuickSettingProvider.PrepareControls += ehPrepareQuickSettingControls;      
      QuickSettingProvider.CommitChanges += ehQuickSettingProviderCommitChanges;
      QuickSettingProvider.RestoreDefaults += ehQuickSettingProviderRestoreDefaults;
      QuickSettingProvider.Category = "Visualize";
      QuickSettingProvider.Index = 4;
    }

    void ehQuickSettingProviderRestoreDefaults(object sender, QuickSettingProviderRestoreDefaultsEventArgs args)
    {
      // Only the Enabled box is reset here; the other page settings are left as they are.
      CheckEdit enabledCheckBox = GetQuickSettingEnabledCheckBox(args.Visualizer);
      if(enabledCheckBox == null)
        return;      
      
      enabledCheckBox.Checked = Settings.DefaultEnable;
    }

    private CheckEdit GetQuickSettingEnabledCheckBox(Control rootControl)
    {      
      // Gives null when the visualizer is not a CheckEdit, which both callers treat as nothing to
      // do.
      CheckEdit enabledCheckBox = rootControl as CheckEdit;
      return enabledCheckBox;
    }

    void ehQuickSettingProviderCommitChanges(object sender, QuickSettingProviderCommitChangesEventArgs args)
    {
      CheckEdit enabledCheckBox = this.GetQuickSettingEnabledCheckBox(args.Visualizer);
      if(enabledCheckBox == null)
        return;
      
      bool showMetricsEnabled = enabledCheckBox.Checked;
      // Writes straight to the page storage outside the page's own CommitChanges; the using block
      // disposes the storage before the reload.
      using (DecoupledStorage storage = CodeRush.Options.GetStorage(this))
      {
        storage.WriteBoolean(STR_Preferences, STR_Enabled, showMetricsEnabled);
      }
      // Reloading by FullName makes the options system re-read this page's storage after the
      // direct write.
      CodeRush.Options.Reload(this.FullName);      
    }
    
    private void ehPrepareQuickSettingControls(object sender, EventArgs e)
    {
      // This storage object is disposed here, like the one in
      // ehQuickSettingProviderCommitChanges.
      using (DecoupledStorage storageToken = CodeRush.Options.GetStorage(this))
      {
        if(storageToken == null)
          return;
        // Falls back to Settings.DefaultEnable when the key has never been written.
        chkQuickMetricsEnabled.Checked = storageToken.ReadBoolean(STR_Preferences, STR_Enabled, Settings.DefaultEnable);
      }
    }
        
    static public string GetCategory()
    {
      // With a backslash separator this gives "Editor\Painting", and FullPath then becomes
      // "Editor\Painting\Show Metrics".
      return "Editor" + Path.DirectorySeparatorChar + "Painting";
    }
    static public string GetPageName()
    {
      return "Show Metrics";
    }
    static public DecoupledStorage Storage
    {
      get
      {
        // Each read calls GetStorage again; callers should dispose the result as the using blocks
        // here do.
        return CodeRush.Options.GetStorage(GetCategory(), GetPageName());
      }
    }
    static public void Show()
    {
      // Opens the options dialog at this page through its FullPath.
      CodeRush.Command.Execute("Options", FullPath);
    }
    static public string FullPath
    {
      get
      {
        return GetCategory() + Path.DirectorySeparatorChar + GetPageName();
      }
    }
    public override string Category
    {
      get
      {
        return GetCategory();
      }
    }
    public override string PageName
    {
      get
      {
        return GetPageName();
      }
    }
    #endregion

    #region InitializeComponent
    /// <summary>
    /// Designer layout. The trackbar range of 5 to 255 bounds the opacity the handlers store;
    /// rbnLeft and rbnRight share RadioGroupIndex 0 so they act as one radio pair; and ctxMenu,
    /// shared by the page, the list and the sample label, offers the use-for-all command.
    /// </summary>
    private void InitializeComponent()
    {
      this.clrTextColor = new DevExpress.CodeRush.UserControls.ColorSwatch();
      this.lblOpaque = new System.Windows.Forms.Label();
      this.lblTransparent = new System.Windows.Forms.Label();
      this.trkOpacity = new DevExpress.ZenmeRix.Controls.XtraEditors.TrackBarControl();
      this.ctxMenu = new System.Windows.Forms.ContextMenu();
      this.itemUseColorForAll = new System.Windows.Forms.MenuItem();
      this.lblOpacity = new System.Windows.Forms.Label();
      this.lblColor = new System.Windows.Forms.Label();
      this.pnlPreview = new System.Windows.Forms.Panel();
      this.lblSampleText = new System.Windows.Forms.Label();
      this.chkEnabled = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.lblShow = new System.Windows.Forms.Label();
      this.lstMetrics = new DevExpress.ZenmeRix.Controls.XtraEditors.ListBoxControl();
      this.lblPositionMetric = new System.Windows.Forms.Label();
      this.rbnLeft = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.rbnRight = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.chkClickableMetrics = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.chkQuickMetricsEnabled = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.clrTextColor.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.trkOpacity)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.trkOpacity.Properties)).BeginInit();
      this.pnlPreview.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.chkEnabled.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.lstMetrics)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.rbnLeft.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.rbnRight.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkClickableMetrics.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkQuickMetricsEnabled.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      this.SuspendLayout();
      // 
      // clrTextColor
      // 
      this.clrTextColor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.clrTextColor.Color = System.Drawing.Color.FromArgb(((int)(((byte)(124)))), ((int)(((byte)(160)))), ((int)(((byte)(218)))));
      this.clrTextColor.Cursor = System.Windows.Forms.Cursors.Hand;
      this.clrTextColor.DropDownOnMouseHover = false;
      this.clrTextColor.InternalCloseOnLostFocus = true;
      this.clrTextColor.InternalCloseOnOuterMouseClick = true;
      this.clrTextColor.Location = new System.Drawing.Point(336, 117);
      this.clrTextColor.Name = "clrTextColor";
      this.clrTextColor.Properties.PopupSizeable = false;
      this.clrTextColor.Properties.ShowPopupCloseButton = false;
      this.clrTextColor.ShowColorName = false;
      this.clrTextColor.Size = new System.Drawing.Size(163, 20);
      this.clrTextColor.TabIndex = 7;
      this.clrTextColor.ToolTip = null;
      this.clrTextColor.ColorChange += new System.EventHandler(this.clrTextColor_ColorChange);
      // 
      // lblOpaque
      // 
      this.lblOpaque.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.lblOpaque.AutoSize = true;
      this.lblOpaque.ForeColor = System.Drawing.SystemColors.ControlText;
      this.lblOpaque.Location = new System.Drawing.Point(462, 202);
      this.lblOpaque.Name = "lblOpaque";
      this.lblOpaque.Size = new System.Drawing.Size(43, 13);
      this.lblOpaque.TabIndex = 11;
      this.lblOpaque.Text = "opaque";
      // 
      // lblTransparent
      // 
      this.lblTransparent.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.lblTransparent.AutoSize = true;
      this.lblTransparent.ForeColor = System.Drawing.SystemColors.ControlDark;
      this.lblTransparent.Location = new System.Drawing.Point(330, 202);
      this.lblTransparent.Name = "lblTransparent";
      this.lblTransparent.Size = new System.Drawing.Size(64, 13);
      this.lblTransparent.TabIndex = 10;
      this.lblTransparent.Text = "transparent";
      // 
      // trkOpacity
      // 
      this.trkOpacity.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.trkOpacity.EditValue = 10;
      this.trkOpacity.Location = new System.Drawing.Point(326, 151);
      this.trkOpacity.Name = "trkOpacity";
      this.trkOpacity.Properties.AllowFocused = false;
      this.trkOpacity.Properties.Maximum = 255;
      this.trkOpacity.Properties.Minimum = 5;
      this.trkOpacity.Properties.TickFrequency = 50;
      this.trkOpacity.Size = new System.Drawing.Size(181, 45);
      this.trkOpacity.TabIndex = 9;
      this.trkOpacity.Value = 10;
      this.trkOpacity.ValueChanged += new System.EventHandler(this.trkOpacity_ValueChanged);
      // 
      // ctxMenu
      // 
      this.ctxMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.itemUseColorForAll});
      // 
      // itemUseColorForAll
      // 
      this.itemUseColorForAll.Index = 0;
      this.itemUseColorForAll.Text = "Use selected color for all metrics";
      this.itemUseColorForAll.Click += new System.EventHandler(this.itemUseColorForAll_Click);
      // 
      // lblOpacity
      // 
      this.lblOpacity.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.lblOpacity.AutoSize = true;
      this.lblOpacity.Location = new System.Drawing.Point(246, 152);
      this.lblOpacity.Name = "lblOpacity";
      this.lblOpacity.Size = new System.Drawing.Size(48, 13);
      this.lblOpacity.TabIndex = 8;
      this.lblOpacity.Text = "Opacity:";
      // 
      // lblColor
      // 
      this.lblColor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.lblColor.AutoSize = true;
      this.lblColor.Location = new System.Drawing.Point(246, 115);
      this.lblColor.Name = "lblColor";
      this.lblColor.Size = new System.Drawing.Size(36, 13);
      this.lblColor.TabIndex = 6;
      this.lblColor.Text = "Color:";
      // 
      // pnlPreview
      // 
      this.pnlPreview.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.pnlPreview.BackColor = System.Drawing.Color.DarkGray;
      this.pnlPreview.Controls.Add(this.lblSampleText);
      this.pnlPreview.Location = new System.Drawing.Point(332, 243);
      this.pnlPreview.Name = "pnlPreview";
      this.pnlPreview.Size = new System.Drawing.Size(178, 43);
      this.pnlPreview.TabIndex = 7;
      // 
      // lblSampleText
      // 
      this.lblSampleText.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.lblSampleText.BackColor = System.Drawing.Color.LightGray;
      this.lblSampleText.ContextMenu = this.ctxMenu;
      this.lblSampleText.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.lblSampleText.Location = new System.Drawing.Point(1, 1);
      this.lblSampleText.Name = "lblSampleText";
      this.lblSampleText.Size = new System.Drawing.Size(176, 41);
      this.lblSampleText.TabIndex = 0;
      this.lblSampleText.Text = "Sample";
      this.lblSampleText.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // chkEnabled
      // 
      this.chkEnabled.Location = new System.Drawing.Point(8, 8);
      this.chkEnabled.Name = "chkEnabled";
      this.chkEnabled.Properties.Caption = "Enabled";
      this.chkEnabled.Size = new System.Drawing.Size(75, 18);
      this.chkEnabled.TabIndex = 0;
      this.chkEnabled.CheckedChanged += new System.EventHandler(this.chkEnabled_CheckedChanged);
      // 
      // lblShow
      // 
      this.lblShow.AutoSize = true;
      this.lblShow.Location = new System.Drawing.Point(8, 95);
      this.lblShow.Name = "lblShow";
      this.lblShow.Size = new System.Drawing.Size(241, 13);
      this.lblShow.TabIndex = 4;
      this.lblShow.Text = "Available Metrics (check entry to show in editor):";
      // 
      // lstMetrics
      // 
      this.lstMetrics.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.lstMetrics.ContextMenu = this.ctxMenu;
      this.lstMetrics.ItemHeight = 16;
      this.lstMetrics.Location = new System.Drawing.Point(8, 114);
      this.lstMetrics.Name = "lstMetrics";
      this.lstMetrics.Size = new System.Drawing.Size(228, 324);
      this.lstMetrics.TabIndex = 5;
      this.lstMetrics.SelectedIndexChanged += new System.EventHandler(this.lstMetrics_SelectedIndexChanged);
      this.lstMetrics.DrawItem += new DevExpress.ZenmeRix.Controls.XtraEditors.ListBoxDrawItemEventHandler(this.lstMetrics_DrawItem);
      this.lstMetrics.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lstMetrics_MouseDown);
      this.lstMetrics.Resize += new System.EventHandler(this.lstMetrics_Resize);
      // 
      // lblPositionMetric
      // 
      this.lblPositionMetric.Location = new System.Drawing.Point(7, 40);
      this.lblPositionMetric.Name = "lblPositionMetric";
      this.lblPositionMetric.Size = new System.Drawing.Size(100, 23);
      this.lblPositionMetric.TabIndex = 1;
      this.lblPositionMetric.Text = "Position Metric:";
      // 
      // rbnLeft
      // 
      this.rbnLeft.EditValue = true;
      this.rbnLeft.Location = new System.Drawing.Point(19, 58);
      this.rbnLeft.Name = "rbnLeft";
      this.rbnLeft.Properties.Caption = "Left of member declaration (space permitting)";
      this.rbnLeft.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(-1));
      this.rbnLeft.Properties.RadioGroupIndex = 0;
      this.rbnLeft.Size = new System.Drawing.Size(319, 18);
      this.rbnLeft.TabIndex = 2;
      // 
      // rbnRight
      // 
      this.rbnRight.Location = new System.Drawing.Point(320, 58);
      this.rbnRight.Name = "rbnRight";
      this.rbnRight.Properties.Caption = "Right of member declaration";
      this.rbnRight.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(-1));
      this.rbnRight.Properties.RadioGroupIndex = 0;
      this.rbnRight.Size = new System.Drawing.Size(198, 18);
      this.rbnRight.TabIndex = 3;
      this.rbnRight.TabStop = false;
      // 
      // chkClickableMetrics
      // 
      this.chkClickableMetrics.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.chkClickableMetrics.Location = new System.Drawing.Point(9, 450);
      this.chkClickableMetrics.Name = "chkClickableMetrics";
      this.chkClickableMetrics.Properties.Caption = "Let me change metrics in the editor (click metrics to show context menu)";
      this.chkClickableMetrics.Size = new System.Drawing.Size(438, 18);
      this.chkClickableMetrics.TabIndex = 12;
      // 
      // chkQuickMetricsEnabled
      // 
      this.chkQuickMetricsEnabled.Location = new System.Drawing.Point(268, 328);
      this.chkQuickMetricsEnabled.Name = "chkQuickMetricsEnabled";
      this.chkQuickMetricsEnabled.Properties.Caption = "Show code metrics";
      this.chkQuickMetricsEnabled.Size = new System.Drawing.Size(115, 18);
      this.chkQuickMetricsEnabled.TabIndex = 13;
      this.chkQuickMetricsEnabled.Visible = false;
      // 
      // OptShowMetrics
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.ContextMenu = this.ctxMenu;
      this.Controls.Add(this.chkQuickMetricsEnabled);
      this.Controls.Add(this.chkClickableMetrics);
      this.Controls.Add(this.rbnRight);
      this.Controls.Add(this.rbnLeft);
      this.Controls.Add(this.lblPositionMetric);
      this.Controls.Add(this.lstMetrics);
      this.Controls.Add(this.lblShow);
      this.Controls.Add(this.chkEnabled);
      this.Controls.Add(this.pnlPreview);
      this.Controls.Add(this.lblColor);
      this.Controls.Add(this.lblOpaque);
      this.Controls.Add(this.lblTransparent);
      this.Controls.Add(this.trkOpacity);
      this.Controls.Add(this.lblOpacity);
      this.Controls.Add(this.clrTextColor);
      this.Name = "OptShowMetrics";
      this.Title = "Show Metrics";
      this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptShowMetrics_CommitChanges);
      this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptShowMetrics_PreparePage);
      this.CancelChanges += new DevExpress.CodeRush.Core.OptionsPage.CancelChangesEventHandler(this.OptShowMetrics_CancelChanges);
      this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptShowMetrics_RestoreDefaults);
      ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.clrTextColor.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.trkOpacity.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.trkOpacity)).EndInit();
      this.pnlPreview.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.chkEnabled.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.lstMetrics)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.rbnLeft.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.rbnRight.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkClickableMetrics.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkQuickMetricsEnabled.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion

    #region Methods
		protected override void Dispose(bool disposing)
    {
      // Removes the handler added in Initialize so the event no longer calls into this page after
      // disposal.
      EventNexus.ColorSettingsChanged -= ehColorSettingsChanged;
			if(disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);

		}
    private void DrawSampleText(DevExpress.ZenmeRix.Controls.XtraEditors.ListBoxDrawItemEventArgs e, ICodeMetricProvider metric, Rectangle sampleRect)
    {
      // Filling with the editor background first makes the alpha-blended sample look as it would
      // over code.
      Brush backBrush = new SolidBrush(CodeRush.VSSettings.BackgroundColor);
      e.Graphics.FillRectangle(backBrush, sampleRect);
      backBrush.Dispose();
      
      // Uses the metric's stored opacity as alpha over its colour; both brushes are disposed right
      // after use.
      Brush textBrush = new SolidBrush(this.GetAlphaColor(metric));
      e.Graphics.DrawString(STR_Sample, Settings.Font, textBrush, sampleRect);
      textBrush.Dispose();
    }
    private void EnableControls()
    {
      this.EnableControls(chkEnabled.Checked);
    }
    /// <summary>
    /// Covers every editor except chkEnabled, so the user can always turn the page back on, and the
    /// hidden quick-setting box.
    /// </summary>
    private void EnableControls(bool shouldEnable)
    {
      lblOpaque.Enabled = shouldEnable;
      lblTransparent.Enabled = shouldEnable;
      lblOpacity.Enabled = shouldEnable;
      lblColor.Enabled = shouldEnable;
      pnlPreview.Enabled = shouldEnable;
      lblSampleText.Enabled = shouldEnable;
      trkOpacity.Enabled = shouldEnable;
      lblShow.Enabled = shouldEnable;
      lstMetrics.Enabled = shouldEnable;
      lblPositionMetric.Enabled = shouldEnable;
      rbnLeft.Enabled = shouldEnable;
      rbnRight.Enabled = shouldEnable;
      chkClickableMetrics.Enabled = shouldEnable;
    }
    private Color GetAlphaColor(ICodeMetricProvider metric)
    {
      return this.GetAlphaColor(metric.Name);
    }
    private Color GetAlphaColor(string metricName)
    {
      // FromArgb keeps the RGB and replaces the alpha, e.g. opacity 128 over RGB(124,160,218)
      // gives that blue at about half opacity; FromArgb throws if the alpha read from storage lies
      // outside 0 to 255.
      return Color.FromArgb(this.GetOpacity(metricName), this.GetColor(metricName));
    }
    private Color GetColor(ICodeMetricProvider metric)
    {
      return this.GetColor(metric.Name);
    }
    private Color GetColor(string metricName)
    {
      // Only names registered through PrepareSetting have a colour; any other name gets
      // Settings.DefaultColor.
      if (_ColorSettings.ContainsKey(metricName))
        return ((ColorSetting)_ColorSettings[metricName]).Color;
      else
        return Settings.DefaultColor;
    }
    private void SetColor(ColorSetting setting, Color color)        
    {
      // A null setting is ignored, so metrics with no registered colour keep their default.
      if (setting == null)
        return; 
      
      _EventDisabled = true;
      // The finally clears the flag even if the setter throws, so later global colour events are
      // not ignored for good.
      try
      {
        setting.Color = color;
      }
      finally
      {
        _EventDisabled = false;
      }      
    }
    private int GetItemIndex(MouseEventArgs e)
    {
      int itemIndex = -1;
      // Hit-tests by scanning item rectangles; a point below the last item leaves the result at
      // -1.
      for (int index = 0; index < lstMetrics.Items.Count; ++index)
      {
        if (lstMetrics.GetItemRectangle(index).Contains(e.X, e.Y))
        {
          itemIndex = index;
          break;
        }
      }
      return itemIndex;
    }
    private Rectangle GetItemRect(string metricName)
    {
      for (int index = 0; index < lstMetrics.Items.Count; index++)
      {
        ICodeMetricProvider item = lstMetrics.Items[index] as ICodeMetricProvider;
        if (item != null && item.Name == metricName)
          return lstMetrics.GetItemRectangle(index);
      }
      // Returned when no listed provider has the name; GetSampleRect then keeps its zero height,
      // so invalidating it repaints nothing.
      return Rectangle.Empty;
    }
    private ICodeMetricProvider GetMetric(int index)
    {
      // Gives null for -1 (no selection), any out-of-range index, or an item that is not a metric
      // provider.
      if (0 <= index && index < lstMetrics.Items.Count)
        return lstMetrics.Items[index] as ICodeMetricProvider;
      else
        return null;
    }
    private int GetOpacity(ICodeMetricProvider metric)
    {
      return this.GetOpacity(metric.Name);
    }
    private int GetOpacity(string metricName)
    {
      if (_Opacity.ContainsKey(metricName))
        return (int)_Opacity[metricName];
      else
        return Settings.DefaultOpacity;
    }
    private Rectangle GetSampleRect(Rectangle itemRect)
    {
      // Before the first draw the width is unknown, so the whole row is used.
      if (_SampleWidth == 0)
        return itemRect;
      else
        return new Rectangle(lstMetrics.ClientRectangle.Width - _SampleWidth, itemRect.Top, _SampleWidth, itemRect.Height);
    }
    private ICodeMetricProvider GetSelectedMetric()
    {
      return this.GetMetric(lstMetrics.SelectedIndex);
    }
    private bool HasState(ListBoxDrawItemEventArgs e, DrawItemState state)
    {
      // True only when every bit of state is set in e.State.
      return (state & e.State) == state;
    }
    private void InvalidateSample(string metricName)
    {
      Rectangle calculatedRect = GetItemRect(metricName);
      // Repaints only that metric's sample cell rather than the whole list.
      lstMetrics.Invalidate(GetSampleRect(calculatedRect));
    }
    private void RefreshColorControls(string metricName)
    {
      // Assigning the swatch and trackbar raises their change handlers, which write back into the
      // selected metric unless _UpdatingColors is set.
      clrTextColor.Color = GetColor(metricName);
      trkOpacity.Value = GetOpacity(metricName);
    }
    private void PrepareSetting(ColorSetting setting)
    {
      if(setting == null)
        return;
      
      // Duplicate names are skipped, so OnPrepareOptionsPage runs only the first time a setting is
      // seen, even across later PreparePage calls.
      if(_ColorSettings.ContainsKey(setting.Name))
        return;
      
      _ColorSettings.Add(setting.Name, setting);
      setting.OnPrepareOptionsPage();
    }
    private void SetOpacity(ICodeMetricProvider metric, int opacity)
    {
      this.SetOpacity(metric.Name, opacity);
    }
    private void SetOpacity(string metricName, int opacity)
    {
      if (_Opacity.ContainsKey(metricName))
        _Opacity[metricName] = opacity;
      else
        _Opacity.Add(metricName, opacity);
    }
    private void UpdateColorPreview()
    {
      // The preview uses the trackbar's alpha with the swatch's colour, not the stored values, so
      // it shows unsaved edits.
      lblSampleText.ForeColor = Color.FromArgb(trkOpacity.Value, clrTextColor.Color);
    }
    
    private void CommitColor(string metric)
    {
      // Looks the setting up through Settings by name rather than _ColorSettings; a name with no
      // setting is skipped.
      ColorSetting setting = Settings.GetColorSetting(metric);
      if(setting != null)
        setting.CommitChanges();
    }
    #endregion

    #region Event Handlers
    protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea)
    {
      // Options changed elsewhere reload the page through the same path as PreparePage.
      OnPreparePage(ea);
    }
    #endregion

    #region Properties
    private Color LineColor
    {
      get
      {
        // Colour of the vertical lines drawn between the icon, name and sample columns.
        return Color.FromArgb((int)185, (int)222, (int)241);
      }
    }
    private string MetricToShow
    {
      get
      {
        return _MetricToShow;
      }
      set
      {
        _MetricToShow = value;
        // Selects the first row whose ProviderName equals the value; with no match the current
        // selection stays, though the colour controls still refresh for the value.
        for (int index = 0; index < lstMetrics.Items.Count; index++)
        {
          CodeMetricProvider item = lstMetrics.Items[index] as DevExpress.CodeRush.Extensions.CodeMetricProvider;
          if (item != null && item.ProviderName == value)
          {
            lstMetrics.SelectedIndex = index;
            break;
          }
        }
        RefreshColorControls(value);
      }
    }
    #endregion

    #region EventHandlers
    private void chkEnabled_CheckedChanged(object sender, System.EventArgs e)
    {
      EnableControls();
    }

    private void clrTextColor_ColorChange(object sender, System.EventArgs e)
    {
      // Skipped while the page fills or resets its own controls.
      if (_UpdatingColors)
        return;

      ICodeMetricProvider metric = GetSelectedMetric();
      // Metrics without a registered ColorSetting keep no colour edit, though the preview still
      // shows the swatch colour.
      if (metric != null && _ColorSettings.Contains(metric.Name))
        this.SetColor((ColorSetting)_ColorSettings[metric.Name], clrTextColor.Color);
        
      UpdateColorPreview();
      if (metric != null)
        InvalidateSample(metric.Name);
    }

    private void itemUseColorForAll_Click(object sender, System.EventArgs e)
    {
      ICodeMetricProvider currentMetric = GetSelectedMetric();
      if (currentMetric == null)
        return;

      // Copies the selected metric's colour and opacity to every other listed metric; opacity goes
      // to all of them, colour only to those with a registered setting.
      Color newColor = GetColor(currentMetric);
      int opacity = GetOpacity(currentMetric);
      for (int index = 0; index < lstMetrics.Items.Count; index++)
      {
        ICodeMetricProvider metric = GetMetric(index);
        if (metric != null && metric != currentMetric)
        {
          // The indexer adds the key when it is missing, so metrics never read from storage still
          // get an entry.
          _Opacity[metric.Name] = opacity;
          if (_ColorSettings.Contains(metric.Name))
            this.SetColor((ColorSetting)_ColorSettings[metric.Name], newColor);
        }
      }

      // Repaints every row because every sample may have changed.
      lstMetrics.Invalidate();
    }
    private void lstMetrics_DrawItem(object sender, DevExpress.ZenmeRix.Controls.XtraEditors.ListBoxDrawItemEventArgs e)
    {
      ICodeMetricProvider metric = GetMetric(e.Index);
      if (metric != null)
      {
        e.Handled = true;
        Rectangle innerRect = e.Bounds;
        // Rows are laid out as an icon column as wide as one 16x16 image, then the name, then the
        // sample cell at the right edge.
        innerRect.X += Images16x16.ImageSize.Width;

        if (_SampleWidth == 0)
        {
          // A very large layout width keeps the sample text on one line while measuring; the
          // result is cached in _SampleWidth.
          SizeF sampleWidth = e.Graphics.MeasureString(STR_Sample, Settings.Font, 999999);
          _SampleWidth = (int)sampleWidth.Width + 4;
        }

        Rectangle sampleRect = GetSampleRect(innerRect);
        // The name column takes whatever width the icon and sample columns leave.
        innerRect.Width = lstMetrics.ClientRectangle.Width - sampleRect.Width - Images16x16.ImageSize.Width;

        e.Appearance.FillRectangle(e.Cache, e.Bounds);

        // Only the row whose Name matches MetricToShow gets the marker image.
        if (metric.Name == MetricToShow)
          e.Graphics.DrawImage(Images16x16.Images[344], e.Bounds.Location);

        Pen linePen = new Pen(LineColor);
        e.Graphics.DrawLine(linePen, innerRect.Location, new Point(innerRect.X, innerRect.Bottom));
        e.Graphics.DrawLine(linePen, sampleRect.Location, new Point(sampleRect.X, sampleRect.Bottom));
        linePen.Dispose();

        sampleRect.X += INT_TextOffset;
        DrawSampleText(e, metric, sampleRect);

        innerRect.X += INT_TextOffset;
        // The text starts 2 px in and loses 4 px in width, leaving a 2 px margin on each side.
        innerRect.Width -= INT_TextOffset * 2;

        Brush brush = e.Appearance.GetForeBrush(e.Cache);
        e.Graphics.DrawString(metric.DisplayName, e.Appearance.GetFont(), brush, innerRect);
        if (HasState(e, DrawItemState.Focus))
          ControlPaint.DrawFocusRectangle(e.Graphics, e.Bounds);
      }
    }

    private void lstMetrics_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
    {
      // Only clicks inside the icon column change the metric to show; clicks elsewhere just select
      // as usual.
      if (e.X > Images16x16.ImageSize.Width)
        return;

      int index = this.GetItemIndex(e);
      if (index == -1)
        return;

      ICodeMetricProvider metric = GetMetric(index);
      if (metric == null)
        return;

      // Clicking the metric already shown does nothing.
      if (this.MetricToShow == metric.Name)
        return;

      this.MetricToShow = metric.Name;
      // The whole list is repainted so the marker leaves the old row and appears on the new one.
      lstMetrics.Invalidate();
    }

    private void lstMetrics_Resize(object sender, System.EventArgs e)
    {
      lstMetrics.Invalidate();
    }

    private void lstMetrics_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      if (_UpdatingColors)
        return;
      
      // No selection gives index -1 and thus a null metric, so the controls stay unchanged.
      ICodeMetricProvider metric = this.GetMetric(lstMetrics.SelectedIndex);
      if (metric == null)
        return;
      
      RefreshColorControls(metric.Name);
      UpdateColorPreview();
    }

    private void OptShowMetrics_PreparePage(object sender, OptionsPageStorageEventArgs ea)
    {
      OnPreparePage(ea);
    }
    private void OnPreparePage(OptionsPageStorageEventArgs ea)
    {
      try
      {
        // The flag stays set for the whole load so control assignments do not write back into
        // settings; the finally clears it even if reading storage throws.
        _UpdatingColors = true;
        
        chkEnabled.Checked = ea.Storage.ReadBoolean(STR_Preferences, STR_Enabled, Settings.DefaultEnable);
        chkClickableMetrics.Checked = ea.Storage.ReadBoolean(STR_Preferences, STR_ClickableMetrics, Settings.DefaultClickableMetrics);
        rbnRight.Checked = ea.Storage.ReadBoolean(STR_Preferences, STR_OnRight, Settings.DefaultOnRight);
        // The left option is always the opposite of the stored right option, so exactly one of the
        // pair is checked.
        rbnLeft.Checked = !rbnRight.Checked;
        lblSampleText.BackColor = CodeRush.VSSettings.BackgroundColor;
        lstMetrics.Items.Clear();

        foreach (ICodeMetricProvider metric in CodeRush.Source.GetAllCodeMetricProviders())
        {
          // Only providers that pass Metric.CanApply are listed and given opacity and colour
          // entries.
          if (metric != null && Metric.CanApply(metric))
          {
            lstMetrics.Items.Add(metric);
            SetOpacity(metric.Name, ea.Storage.ReadInt32(STR_Preferences, STR_Opacity + "." + metric.Name, Settings.DefaultOpacity));
            ColorSetting setting = Settings.GetColorSetting(metric.Name);
            PrepareSetting(setting);
          }
        }

        // Set after the list is filled so the setter can find and select the matching row.
        this.MetricToShow = ea.Storage.ReadString(STR_Preferences, STR_Metric, Settings.DefaultMetric);
        this.EnableControls();
        UpdateColorPreview();
      }
      finally
      {
        _UpdatingColors = false;
      }
    }
    private void OptShowMetrics_CommitChanges(object sender, OptionsPageStorageEventArgs ea)
    {
      ea.Storage.WriteBoolean(STR_Preferences, STR_Enabled, chkEnabled.Checked);
      ea.Storage.WriteBoolean(STR_Preferences, STR_ClickableMetrics, chkClickableMetrics.Checked);
      ea.Storage.WriteBoolean(STR_Preferences, STR_OnRight, rbnRight.Checked);

      // Loops over all providers, not only listed ones, so unlisted metrics also get an opacity
      // entry (their default) and a colour commit.
      foreach (ICodeMetricProvider metric in CodeRush.Source.GetAllCodeMetricProviders())
      {
        if (metric != null)
        {
          ea.Storage.WriteInt32(STR_Preferences, STR_Opacity + "." + metric.Name, this.GetOpacity(metric));
          this.CommitColor(metric.Name);
        }
      }

      ea.Storage.WriteString(STR_Preferences, STR_Metric, this.MetricToShow);
    }

    private void OptShowMetrics_RestoreDefaults(object sender, OptionsPageEventArgs ea)
    {
      chkEnabled.Checked = Settings.DefaultEnable;
      chkClickableMetrics.Checked = Settings.DefaultClickableMetrics;
      rbnRight.Checked = Settings.DefaultOnRight;
      rbnLeft.Checked = !rbnRight.Checked;

      // Resets opacity for every provider, not only listed ones.
      foreach (ICodeMetricProvider metric in CodeRush.Source.GetAllCodeMetricProviders())
      {
        if (metric != null)
          _Opacity[metric.Name] = Settings.DefaultOpacity;
      }

      // Both flags stay set while restoring, so neither the control handlers nor the global colour
      // event write values back during the reset.
      _EventDisabled = true;
      _UpdatingColors = true;
      try
      {
        foreach (ColorSetting setting in _ColorSettings.Values)
          setting.RestoreDefaults();
        
        MetricToShow = Settings.DefaultMetric;
        clrTextColor.Color = Settings.DefaultColor;
        trkOpacity.Value = Settings.DefaultOpacity;
      }
      finally
      {
        _UpdatingColors = false;
        _EventDisabled = false;
      }

      // Runs after the flags are cleared, using the restored check boxes and controls.
      EnableControls();
      UpdateColorPreview();
      lstMetrics.Invalidate();
    }

    private void trkOpacity_ValueChanged(object sender, System.EventArgs e)
    {
      if (_UpdatingColors)
        return;

      ICodeMetricProvider metric = GetSelectedMetric();
      if (metric != null)
        _Opacity[metric.Name] = trkOpacity.Value;
      
      UpdateColorPreview();
      if (metric != null)
        this.InvalidateSample(metric.Name);
    }
    private void OptShowMetrics_CancelChanges(object sender, OptionsPageStorageEventArgs ea)
    {
      // Only colour settings are reverted here; the opacity map is refilled for listed metrics on
      // the next PreparePage.
      foreach (ColorSetting setting in _ColorSettings.Values)
      {
        if (setting != null)
          setting.CancelChanges();
      }
    }
    private void ehColorSettingsChanged(ColorSettingsChangedEventArgs ea)
    {
      if (_EventDisabled)
        return;
      
      // Reacts only to changes in the "Metrics" group that this page did not make itself.
      if (ea.Group == null || ea.Group.Name != "Metrics")
        return;
      
      ICodeMetricProvider metric = GetSelectedMetric();
      if (metric == null) 
        return;
      
      ColorSetting setting = ea.Group[metric.Name];
      // Setting the swatch raises clrTextColor_ColorChange, which the flag makes return early, so
      // the new colour is not written back into the setting.
      _UpdatingColors = true;
      try
      {
        // Equal colours skip the preview refresh and repaint.
        if (clrTextColor.Color != setting.Color)
        {
          clrTextColor.Color = setting.Color;
          UpdateColorPreview();
          InvalidateSample(metric.Name);
        }
      }
      finally
      {
        _UpdatingColors = false;
      }
    }
    public Control GetPreview(ColorSetting setting)
    {
      // Builds a new label styled like lblSampleText for the colour-settings preview.
      Label preview = new Label();
      preview.BackColor = Color.LightGray;
      preview.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
      preview.Size = new Size(176, 41);
      preview.Text = "Sample";
      preview.TextAlign = ContentAlignment.MiddleCenter;

      if (setting != null)
        preview.ForeColor = setting.Color;
      else
      {
        // GetColor(metric) dereferences metric.Name, so with no selected row the default colour
        // is used.
        ICodeMetricProvider metric = GetSelectedMetric();
        Color color = metric != null ? GetColor(metric) : Settings.DefaultColor;
        preview.ForeColor = color;
      }
      // Replaces the light grey set above with the editor background, matching how samples are
      // drawn in the list.
      preview.BackColor = CodeRush.VSSettings.BackgroundColor;
      
      return preview;
    }
    #endregion
    
  }
}
