/*
 * Options page for structural highlighting, the connecting lines drawn between code elements. On
 * prepare it loads a shared collection of per-element settings from storage, splits it into the
 * General and Xml lists, and fills the global controls. It also restores the last tab and
 * selection. The custom-override controls edit every selected element in the active list, and the
 * _UpdatingInternally flag stops those controls from writing back while they are being filled from
 * an element. Commit writes the collection, the globals and the tab/selection, while cancel writes
 * only the tab/selection. A separate quick-settings provider reads and writes just the
 * Globals/Enabled flag.
 */
namespace CR_StructuralHighlighting
{
  using System;
  using System.Collections.Generic;
  using DevExpress.CodeRush.Core;
  using DevExpress.CodeRush.PlugInCore;
  using DevExpress.CodeRush.StructuralParser;

  using System.Collections;
  using System.Windows.Forms;
  using Label = System.Windows.Forms.Label;
  using System.Drawing;
  using DevExpress.CodeRush.Common;
  using DevExpress.CodeRush.UserControls;
  using DevExpress.ZenmeRix.Controls.XtraEditors;
  using DevExpress.CodeRush.VSCore;

  [QuickSettingsSupported()]
  public class OptStructuralHighlighting : OptionsPage
  {
    /// <summary>
    /// Fallback for Globals/Enabled when the quick-settings checkbox is prepared and the stored
    /// value is absent.
    /// </summary>
    const bool BOOL_DefaultEnabled = true;

    private Label label1;
    private Label label2;
    private CheckEdit chkUseCustomColor;
    private Label label3;
    private ColorSwatch clrDefaultLineColor;
    private TrackBarControl trkDefaultOpacity;
    private TrackBarControl trkCustomOpacity;
    private ColorSwatch clrCustomLineColor;
    private Label lblCustomOverrides;
    private CheckEdit chkUseCustomOpacity;
    private CheckEdit chkEnabled;
    private CheckEdit chkDoNotShowLinesConnectingThisElement;
    private System.ComponentModel.Container components = null;
    /// <summary>
    /// Reentrancy guard: true while UpdateControlsFromElement is pushing an element's values into
    /// the override controls, so that the change events those assignments raise do not call
    /// UpdateElementFromControls with half-updated controls.
    /// </summary>
    private bool _UpdatingInternally = false;
    private Label label4;
    private Label label5;
    private Label label6;
    private Label label7;
    private CheckEdit rbnUseHorizontalAndVerticalLines;
    private Label label8;
    private CheckEdit rbnUseSingleVerticalLine;
    private CheckEdit chkTagLine;
    private DevExpress.ZenmeRix.Controls.XtraTab.XtraTabControl ElementsTab;
    private DevExpress.ZenmeRix.Controls.XtraTab.XtraTabPage xtraTabPage1;
    private DevExpress.ZenmeRix.Controls.XtraTab.XtraTabPage xtraTabPage2;
    private DevExpress.ZenmeRix.Controls.XtraEditors.ListBoxControl lstStructuralXmlElements;
    private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit _TxtXmlElement;
    private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton addXmlElement;
    private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl labelControl1;
    private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton simpleButton1;
    private TrackBarControl trkCustomThickness;
    private CheckEdit chkUseCustomThickness;
    private TrackBarControl trkDefaultThickness;
    private LabelControl labelControl2;
    private LabelControl labelControl3;
    private LabelControl labelControl4;
    private LabelControl labelControl5;
    private LabelControl labelControl6;
    private DevExpress.ZenmeRix.Controls.XtraEditors.ListBoxControl lstStructuralElements;
    private CheckEdit chkQuickEnabled;
    private CheckEdit rbnDrawWithDiagonalLines;
    /// <summary>
    /// Holds every element setting on the page. Both list boxes hold these same objects, because
    /// the type is a class used with "as", so editing a list item edits the collection that Save
    /// writes.
    /// </summary>
    private StructuralElementSettingCollection _StructuralElementSettingCollection = new StructuralElementSettingCollection();

    #region ctor
    public OptStructuralHighlighting()
    {
      InitializeComponent();
    }
    #endregion

    #region Quick Settings enabled / disable page
    /// <summary>
    /// Wires the quick-settings entry to the hidden chkQuickEnabled checkbox and its prepare,
    /// commit and restore handlers. Initialize calls this after base.Initialize.
    /// </summary>
    void InitializeQuickSettingProvider()
    {
      QuickSettingProvider = new OptionsPageQuickSettingProvider();
      QuickSettingProvider.SettingVisualizer = chkQuickEnabled;
      QuickSettingProvider.PrepareControls += new EventHandler(ehPrepareQuickSettingControls);
      QuickSettingProvider.CommitChanges += new OptionsPageQuickSettingProvider.CommitChangesEventHandler(ehQuickSettingProviderCommitChanges);
      QuickSettingProvider.RestoreDefaults += new OptionsPageQuickSettingProvider.RestoreDefaultsEventHandler(ehQuickSettingProviderRestoreDefaults);
      QuickSettingProvider.Category = "Visualize";
      QuickSettingProvider.Index = 5;
    }

    /// <summary>
    /// Restoring quick-setting defaults only checks the box and writes nothing to storage; the
    /// value is persisted only if a commit follows.
    /// </summary>
    private void ehQuickSettingProviderRestoreDefaults(object sender, QuickSettingProviderRestoreDefaultsEventArgs args)
    {
      CheckEdit chkEnableSetting = GetQuickSettingEnabledCheckBox(args.Visualizer);
      if (chkEnableSetting == null)
        return;
      chkEnableSetting.Checked = true;
    }

    /// <summary>
    /// Returns null when the visualizer control is not a CheckEdit, and every caller then does
    /// nothing.
    /// </summary>
    private CheckEdit GetQuickSettingEnabledCheckBox(Control rootControl)
    {
      return rootControl as CheckEdit;
    }

    /// <summary>
    /// Writes the checkbox state straight to this page's storage under Globals/Enabled, which is
    /// the key chkEnabled uses on the full page. It then reloads the page's cached options so the
    /// new value takes effect.
    /// </summary>
    void ehQuickSettingProviderCommitChanges(object sender, QuickSettingProviderCommitChangesEventArgs args)
    {
      CheckEdit chkEnableSetting = GetQuickSettingEnabledCheckBox(args.Visualizer);
      if (chkEnableSetting == null)
        return;
      bool bNewEnabledValue = chkEnableSetting.Checked;

      using (DecoupledStorage Settings = CodeRush.Options.GetStorage(this))
      {
        Settings.WriteBoolean("Globals", "Enabled", bNewEnabledValue);
      }

      // Reload Cached Options
      CodeRush.Options.Reload(FullName);
    }

    /// <summary>
    /// Shows the stored Globals/Enabled value in the quick-settings checkbox, defaulting to
    /// BOOL_DefaultEnabled, and leaves the checkbox unchanged when no storage is returned.
    /// </summary>
    private void ehPrepareQuickSettingControls(object sender, EventArgs e)
    {
      using (DecoupledStorage Settings = CodeRush.Options.GetStorage(this))
      {
        if (Settings == null)
          return;

        chkQuickEnabled.Checked = Settings.ReadBoolean("Globals", "Enabled", BOOL_DefaultEnabled);
      }
    }

    protected override void Initialize()
    {
      base.Initialize();
      InitializeQuickSettingProvider();
    }
    #endregion

    public static string GetCategory()
    {
      return "Editor\\Painting";
    }

    public static string GetPageName()
    {
      return "Structural Highlighting";
    }
    /// <summary>
    /// Opens storage for this page by category and page name on each access. Callers own the
    /// returned DecoupledStorage and should dispose it, as the using blocks here do with
    /// GetStorage.
    /// </summary>
    public static DecoupledStorage Storage
    {
      get
      {
        return CodeRush.Options.GetStorage(GetCategory(), GetPageName());
      }
    }
    public override string Category { get { return GetCategory(); } }
    public override string PageName { get { return GetPageName(); } }

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.clrDefaultLineColor = new DevExpress.CodeRush.UserControls.ColorSwatch();
      this.trkDefaultOpacity = new DevExpress.ZenmeRix.Controls.XtraEditors.TrackBarControl();
      this.label1 = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.trkCustomOpacity = new DevExpress.ZenmeRix.Controls.XtraEditors.TrackBarControl();
      this.clrCustomLineColor = new DevExpress.CodeRush.UserControls.ColorSwatch();
      this.chkUseCustomColor = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.chkUseCustomOpacity = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.label3 = new System.Windows.Forms.Label();
      this.lblCustomOverrides = new System.Windows.Forms.Label();
      this.chkEnabled = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.chkDoNotShowLinesConnectingThisElement = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.label4 = new System.Windows.Forms.Label();
      this.label5 = new System.Windows.Forms.Label();
      this.label6 = new System.Windows.Forms.Label();
      this.label7 = new System.Windows.Forms.Label();
      this.rbnUseHorizontalAndVerticalLines = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.label8 = new System.Windows.Forms.Label();
      this.rbnUseSingleVerticalLine = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.rbnDrawWithDiagonalLines = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.chkTagLine = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.ElementsTab = new DevExpress.ZenmeRix.Controls.XtraTab.XtraTabControl();
      this.xtraTabPage1 = new DevExpress.ZenmeRix.Controls.XtraTab.XtraTabPage();
      this.lstStructuralElements = new DevExpress.ZenmeRix.Controls.XtraEditors.ListBoxControl();
      this.xtraTabPage2 = new DevExpress.ZenmeRix.Controls.XtraTab.XtraTabPage();
      this.simpleButton1 = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
      this.labelControl1 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
      this._TxtXmlElement = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
      this.addXmlElement = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
      this.lstStructuralXmlElements = new DevExpress.ZenmeRix.Controls.XtraEditors.ListBoxControl();
      this.trkCustomThickness = new DevExpress.ZenmeRix.Controls.XtraEditors.TrackBarControl();
      this.chkUseCustomThickness = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.trkDefaultThickness = new DevExpress.ZenmeRix.Controls.XtraEditors.TrackBarControl();
      this.labelControl2 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
      this.labelControl3 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
      this.labelControl4 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
      this.labelControl5 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
      this.labelControl6 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
      this.chkQuickEnabled = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      ((System.ComponentModel.ISupportInitialize)(this.clrDefaultLineColor.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.trkDefaultOpacity)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.trkDefaultOpacity.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.trkCustomOpacity)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.trkCustomOpacity.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.clrCustomLineColor.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkUseCustomColor.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkUseCustomOpacity.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkEnabled.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkDoNotShowLinesConnectingThisElement.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.rbnUseHorizontalAndVerticalLines.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.rbnUseSingleVerticalLine.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.rbnDrawWithDiagonalLines.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkTagLine.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.ElementsTab)).BeginInit();
      this.ElementsTab.SuspendLayout();
      this.xtraTabPage1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.lstStructuralElements)).BeginInit();
      this.xtraTabPage2.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this._TxtXmlElement.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.lstStructuralXmlElements)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.trkCustomThickness)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.trkCustomThickness.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkUseCustomThickness.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.trkDefaultThickness)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.trkDefaultThickness.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      this.SuspendLayout();
      // 
      // clrDefaultLineColor
      // 
      this.clrDefaultLineColor.Color = System.Drawing.SystemColors.Control;
      this.clrDefaultLineColor.Cursor = System.Windows.Forms.Cursors.Hand;
      this.clrDefaultLineColor.DropDownOnMouseHover = false;
      this.clrDefaultLineColor.EditValue = "colorSwatch1";
      this.clrDefaultLineColor.InternalCloseOnLostFocus = true;
      this.clrDefaultLineColor.InternalCloseOnOuterMouseClick = true;
      this.clrDefaultLineColor.Location = new System.Drawing.Point(386, 6);
      this.clrDefaultLineColor.Name = "clrDefaultLineColor";
      this.clrDefaultLineColor.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
      this.clrDefaultLineColor.Properties.PopupSizeable = false;
      this.clrDefaultLineColor.Properties.ShowPopupCloseButton = false;
      this.clrDefaultLineColor.ShowColorName = false;
      this.clrDefaultLineColor.Size = new System.Drawing.Size(152, 20);
      this.clrDefaultLineColor.TabIndex = 8;
      this.clrDefaultLineColor.ToolTip = null;
      this.clrDefaultLineColor.ColorChange += new System.EventHandler(this.clrDefaultLineColor_ColorChange);
      // 
      // trkDefaultOpacity
      // 
      this.trkDefaultOpacity.EditValue = 10;
      this.trkDefaultOpacity.Location = new System.Drawing.Point(368, 33);
      this.trkDefaultOpacity.Name = "trkDefaultOpacity";
      this.trkDefaultOpacity.Properties.AllowFocused = false;
      this.trkDefaultOpacity.Properties.Maximum = 255;
      this.trkDefaultOpacity.Properties.Minimum = 5;
      this.trkDefaultOpacity.Properties.TickFrequency = 50;
      this.trkDefaultOpacity.Size = new System.Drawing.Size(181, 45);
      this.trkDefaultOpacity.TabIndex = 10;
      this.trkDefaultOpacity.Value = 10;
      this.trkDefaultOpacity.ValueChanged += new System.EventHandler(this.trkOpacity_Scroll);
      // 
      // label1
      // 
      this.label1.Location = new System.Drawing.Point(257, 7);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(72, 20);
      this.label1.TabIndex = 7;
      this.label1.Text = "Default color:";
      // 
      // label2
      // 
      this.label2.Location = new System.Drawing.Point(257, 41);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(89, 20);
      this.label2.TabIndex = 9;
      this.label2.Text = "Default opacity:";
      // 
      // trkCustomOpacity
      // 
      this.trkCustomOpacity.EditValue = 10;
      this.trkCustomOpacity.Location = new System.Drawing.Point(377, 279);
      this.trkCustomOpacity.Name = "trkCustomOpacity";
      this.trkCustomOpacity.Properties.AllowFocused = false;
      this.trkCustomOpacity.Properties.Maximum = 255;
      this.trkCustomOpacity.Properties.Minimum = 5;
      this.trkCustomOpacity.Properties.TickFrequency = 50;
      this.trkCustomOpacity.Size = new System.Drawing.Size(181, 45);
      this.trkCustomOpacity.TabIndex = 18;
      this.trkCustomOpacity.Value = 10;
      this.trkCustomOpacity.ValueChanged += new System.EventHandler(this.UpdateSelectedElements);
      // 
      // clrCustomLineColor
      // 
      this.clrCustomLineColor.Color = System.Drawing.SystemColors.Control;
      this.clrCustomLineColor.Cursor = System.Windows.Forms.Cursors.Hand;
      this.clrCustomLineColor.DropDownOnMouseHover = false;
      this.clrCustomLineColor.EditValue = "colorSwatch2";
      this.clrCustomLineColor.InternalCloseOnLostFocus = true;
      this.clrCustomLineColor.InternalCloseOnOuterMouseClick = true;
      this.clrCustomLineColor.Location = new System.Drawing.Point(395, 252);
      this.clrCustomLineColor.Name = "clrCustomLineColor";
      this.clrCustomLineColor.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
      this.clrCustomLineColor.Properties.PopupSizeable = false;
      this.clrCustomLineColor.Properties.ShowPopupCloseButton = false;
      this.clrCustomLineColor.ShowColorName = false;
      this.clrCustomLineColor.Size = new System.Drawing.Size(152, 20);
      this.clrCustomLineColor.TabIndex = 16;
      this.clrCustomLineColor.ToolTip = null;
      this.clrCustomLineColor.ColorChange += new System.EventHandler(this.UpdateSelectedElements);
      // 
      // chkUseCustomColor
      // 
      this.chkUseCustomColor.Location = new System.Drawing.Point(254, 251);
      this.chkUseCustomColor.Name = "chkUseCustomColor";
      this.chkUseCustomColor.Properties.Caption = "Custom color:";
      this.chkUseCustomColor.Size = new System.Drawing.Size(92, 18);
      this.chkUseCustomColor.TabIndex = 15;
      this.chkUseCustomColor.CheckedChanged += new System.EventHandler(this.chkUseCustomColor_CheckedChanged);
      this.chkUseCustomColor.CheckStateChanged += new System.EventHandler(this.UpdateSelectedElements);
      // 
      // chkUseCustomOpacity
      // 
      this.chkUseCustomOpacity.Location = new System.Drawing.Point(254, 285);
      this.chkUseCustomOpacity.Name = "chkUseCustomOpacity";
      this.chkUseCustomOpacity.Properties.Caption = "Custom opacity:";
      this.chkUseCustomOpacity.Size = new System.Drawing.Size(103, 18);
      this.chkUseCustomOpacity.TabIndex = 17;
      this.chkUseCustomOpacity.CheckedChanged += new System.EventHandler(this.chkUseCustomOpacity_CheckedChanged);
      this.chkUseCustomOpacity.CheckStateChanged += new System.EventHandler(this.UpdateSelectedElements);
      // 
      // label3
      // 
      this.label3.Location = new System.Drawing.Point(3, 155);
      this.label3.Name = "label3";
      this.label3.Size = new System.Drawing.Size(176, 20);
      this.label3.TabIndex = 5;
      this.label3.Text = "Elements:";
      // 
      // lblCustomOverrides
      // 
      this.lblCustomOverrides.AutoSize = true;
      this.lblCustomOverrides.Location = new System.Drawing.Point(254, 181);
      this.lblCustomOverrides.Name = "lblCustomOverrides";
      this.lblCustomOverrides.Size = new System.Drawing.Size(134, 13);
      this.lblCustomOverrides.TabIndex = 13;
      this.lblCustomOverrides.Text = "Custom Setting Overrides:";
      // 
      // chkEnabled
      // 
      this.chkEnabled.Location = new System.Drawing.Point(3, 2);
      this.chkEnabled.Name = "chkEnabled";
      this.chkEnabled.Properties.Caption = "Enabled";
      this.chkEnabled.Size = new System.Drawing.Size(172, 18);
      this.chkEnabled.TabIndex = 0;
      // 
      // chkDoNotShowLinesConnectingThisElement
      // 
      this.chkDoNotShowLinesConnectingThisElement.Location = new System.Drawing.Point(254, 213);
      this.chkDoNotShowLinesConnectingThisElement.Name = "chkDoNotShowLinesConnectingThisElement";
      this.chkDoNotShowLinesConnectingThisElement.Properties.Caption = "Suppress connecting lines for this element.";
      this.chkDoNotShowLinesConnectingThisElement.Size = new System.Drawing.Size(230, 18);
      this.chkDoNotShowLinesConnectingThisElement.TabIndex = 14;
      this.chkDoNotShowLinesConnectingThisElement.CheckedChanged += new System.EventHandler(this.chkDoNotShowLinesConnectingThisElement_CheckedChanged);
      // 
      // label4
      // 
      this.label4.AutoSize = true;
      this.label4.ForeColor = System.Drawing.SystemColors.ControlDark;
      this.label4.Location = new System.Drawing.Point(356, 67);
      this.label4.Name = "label4";
      this.label4.Size = new System.Drawing.Size(64, 13);
      this.label4.TabIndex = 11;
      this.label4.Text = "transparent";
      // 
      // label5
      // 
      this.label5.AutoSize = true;
      this.label5.ForeColor = System.Drawing.SystemColors.ControlText;
      this.label5.Location = new System.Drawing.Point(526, 66);
      this.label5.Name = "label5";
      this.label5.Size = new System.Drawing.Size(43, 13);
      this.label5.TabIndex = 12;
      this.label5.Text = "opaque";
      // 
      // label6
      // 
      this.label6.AutoSize = true;
      this.label6.ForeColor = System.Drawing.SystemColors.ControlText;
      this.label6.Location = new System.Drawing.Point(531, 318);
      this.label6.Name = "label6";
      this.label6.Size = new System.Drawing.Size(43, 13);
      this.label6.TabIndex = 20;
      this.label6.Text = "opaque";
      // 
      // label7
      // 
      this.label7.AutoSize = true;
      this.label7.ForeColor = System.Drawing.SystemColors.ControlDark;
      this.label7.Location = new System.Drawing.Point(362, 320);
      this.label7.Name = "label7";
      this.label7.Size = new System.Drawing.Size(64, 13);
      this.label7.TabIndex = 19;
      this.label7.Text = "transparent";
      // 
      // rbnUseHorizontalAndVerticalLines
      // 
      this.rbnUseHorizontalAndVerticalLines.Location = new System.Drawing.Point(16, 54);
      this.rbnUseHorizontalAndVerticalLines.Name = "rbnUseHorizontalAndVerticalLines";
      this.rbnUseHorizontalAndVerticalLines.Properties.Caption = "Horizontal and vertical lines";
      this.rbnUseHorizontalAndVerticalLines.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
      this.rbnUseHorizontalAndVerticalLines.Properties.RadioGroupIndex = 0;
      this.rbnUseHorizontalAndVerticalLines.Size = new System.Drawing.Size(216, 18);
      this.rbnUseHorizontalAndVerticalLines.TabIndex = 2;
      this.rbnUseHorizontalAndVerticalLines.TabStop = false;
      // 
      // label8
      // 
      this.label8.Location = new System.Drawing.Point(3, 33);
      this.label8.Name = "label8";
      this.label8.Size = new System.Drawing.Size(205, 23);
      this.label8.TabIndex = 1;
      this.label8.Text = "Show connections with:";
      // 
      // rbnUseSingleVerticalLine
      // 
      this.rbnUseSingleVerticalLine.Location = new System.Drawing.Point(16, 78);
      this.rbnUseSingleVerticalLine.Name = "rbnUseSingleVerticalLine";
      this.rbnUseSingleVerticalLine.Properties.Caption = "A single vertical line";
      this.rbnUseSingleVerticalLine.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
      this.rbnUseSingleVerticalLine.Properties.RadioGroupIndex = 0;
      this.rbnUseSingleVerticalLine.Size = new System.Drawing.Size(205, 18);
      this.rbnUseSingleVerticalLine.TabIndex = 3;
      this.rbnUseSingleVerticalLine.TabStop = false;
      // 
      // rbnDrawWithDiagonalLines
      // 
      this.rbnDrawWithDiagonalLines.Location = new System.Drawing.Point(16, 102);
      this.rbnDrawWithDiagonalLines.Name = "rbnDrawWithDiagonalLines";
      this.rbnDrawWithDiagonalLines.Properties.Caption = "Diagonal lines";
      this.rbnDrawWithDiagonalLines.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
      this.rbnDrawWithDiagonalLines.Properties.RadioGroupIndex = 0;
      this.rbnDrawWithDiagonalLines.Size = new System.Drawing.Size(205, 18);
      this.rbnDrawWithDiagonalLines.TabIndex = 4;
      this.rbnDrawWithDiagonalLines.TabStop = false;
      // 
      // chkTagLine
      // 
      this.chkTagLine.EditValue = true;
      this.chkTagLine.Location = new System.Drawing.Point(18, 127);
      this.chkTagLine.Name = "chkTagLine";
      this.chkTagLine.Properties.Caption = "Connect tags centers ";
      this.chkTagLine.Size = new System.Drawing.Size(128, 18);
      this.chkTagLine.TabIndex = 21;
      // 
      // ElementsTab
      // 
      this.ElementsTab.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Left)));
      this.ElementsTab.HeaderAutoFill = DevExpress.ZenmeRix.Controls.Utils.DefaultBoolean.True;
      this.ElementsTab.Location = new System.Drawing.Point(6, 177);
      this.ElementsTab.Name = "ElementsTab";
      this.ElementsTab.SelectedTabPage = this.xtraTabPage1;
      this.ElementsTab.Size = new System.Drawing.Size(241, 362);
      this.ElementsTab.TabIndex = 22;
      this.ElementsTab.TabPages.AddRange(new DevExpress.ZenmeRix.Controls.XtraTab.XtraTabPage[] {
            this.xtraTabPage1,
            this.xtraTabPage2});
      this.ElementsTab.SelectedPageChanged += new DevExpress.ZenmeRix.Controls.XtraTab.TabPageChangedEventHandler(this.ElementsTab_SelectedPageChanged);
      // 
      // xtraTabPage1
      // 
      this.xtraTabPage1.Controls.Add(this.lstStructuralElements);
      this.xtraTabPage1.Name = "xtraTabPage1";
      this.xtraTabPage1.Size = new System.Drawing.Size(233, 334);
      this.xtraTabPage1.Text = "General Elements";
      // 
      // lstStructuralElements
      // 
      this.lstStructuralElements.Dock = System.Windows.Forms.DockStyle.Fill;
      this.lstStructuralElements.Location = new System.Drawing.Point(0, 0);
      this.lstStructuralElements.Name = "lstStructuralElements";
      this.lstStructuralElements.Size = new System.Drawing.Size(233, 334);
      this.lstStructuralElements.TabIndex = 31;
      this.lstStructuralElements.SelectedIndexChanged += new System.EventHandler(this.lstStructuralElements_SelectedIndexChanged);
      this.lstStructuralElements.DrawItem += new DevExpress.ZenmeRix.Controls.XtraEditors.ListBoxDrawItemEventHandler(this.lstStructuralElements_DrawItem);
      // 
      // xtraTabPage2
      // 
      this.xtraTabPage2.Appearance.PageClient.BackColor = System.Drawing.SystemColors.Control;
      this.xtraTabPage2.Appearance.PageClient.Options.UseBackColor = true;
      this.xtraTabPage2.Controls.Add(this.simpleButton1);
      this.xtraTabPage2.Controls.Add(this.labelControl1);
      this.xtraTabPage2.Controls.Add(this._TxtXmlElement);
      this.xtraTabPage2.Controls.Add(this.addXmlElement);
      this.xtraTabPage2.Controls.Add(this.lstStructuralXmlElements);
      this.xtraTabPage2.Name = "xtraTabPage2";
      this.xtraTabPage2.Size = new System.Drawing.Size(232, 331);
      this.xtraTabPage2.Text = "Xml Elements";
      // 
      // simpleButton1
      // 
      this.simpleButton1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.simpleButton1.Location = new System.Drawing.Point(120, 305);
      this.simpleButton1.Name = "simpleButton1";
      this.simpleButton1.Size = new System.Drawing.Size(110, 25);
      this.simpleButton1.TabIndex = 24;
      this.simpleButton1.Text = "Remove Xml Element";
      this.simpleButton1.Click += new System.EventHandler(this.simpleButton1_Click);
      // 
      // labelControl1
      // 
      this.labelControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.labelControl1.Location = new System.Drawing.Point(10, 260);
      this.labelControl1.Name = "labelControl1";
      this.labelControl1.Size = new System.Drawing.Size(87, 13);
      this.labelControl1.TabIndex = 23;
      this.labelControl1.Text = "Xml Element Name";
      // 
      // _TxtXmlElement
      // 
      this._TxtXmlElement.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this._TxtXmlElement.Location = new System.Drawing.Point(8, 279);
      this._TxtXmlElement.Name = "_TxtXmlElement";
      this._TxtXmlElement.Size = new System.Drawing.Size(89, 20);
      this._TxtXmlElement.TabIndex = 23;
      // 
      // addXmlElement
      // 
      this.addXmlElement.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.addXmlElement.Location = new System.Drawing.Point(120, 276);
      this.addXmlElement.Name = "addXmlElement";
      this.addXmlElement.Size = new System.Drawing.Size(110, 23);
      this.addXmlElement.TabIndex = 23;
      this.addXmlElement.Text = "Add Xml Element";
      this.addXmlElement.Click += new System.EventHandler(this.addXmlElement_Click);
      // 
      // lstStructuralXmlElements
      // 
      this.lstStructuralXmlElements.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Left)));
      this.lstStructuralXmlElements.Location = new System.Drawing.Point(0, 0);
      this.lstStructuralXmlElements.Name = "lstStructuralXmlElements";
      this.lstStructuralXmlElements.Size = new System.Drawing.Size(233, 254);
      this.lstStructuralXmlElements.TabIndex = 23;
      this.lstStructuralXmlElements.SelectedIndexChanged += new System.EventHandler(this.lstStructuralXmlElements_SelectedIndexChanged);
      this.lstStructuralXmlElements.DrawItem += new DevExpress.ZenmeRix.Controls.XtraEditors.ListBoxDrawItemEventHandler(this.lstStructuralXmlElements_DrawItem);
      // 
      // trkCustomThickness
      // 
      this.trkCustomThickness.EditValue = 1;
      this.trkCustomThickness.Location = new System.Drawing.Point(376, 351);
      this.trkCustomThickness.Name = "trkCustomThickness";
      this.trkCustomThickness.Properties.Maximum = 5;
      this.trkCustomThickness.Properties.Minimum = 1;
      this.trkCustomThickness.Size = new System.Drawing.Size(171, 45);
      this.trkCustomThickness.TabIndex = 23;
      this.trkCustomThickness.Value = 1;
      this.trkCustomThickness.ValueChanged += new System.EventHandler(this.trkCustomThickness_ValueChanged);
      // 
      // chkUseCustomThickness
      // 
      this.chkUseCustomThickness.Location = new System.Drawing.Point(254, 357);
      this.chkUseCustomThickness.Name = "chkUseCustomThickness";
      this.chkUseCustomThickness.Properties.Caption = "Custom thickness:";
      this.chkUseCustomThickness.Size = new System.Drawing.Size(108, 18);
      this.chkUseCustomThickness.TabIndex = 24;
      this.chkUseCustomThickness.CheckStateChanged += new System.EventHandler(this.chkUseCustomThickness_CheckStateChanged);
      this.chkUseCustomThickness.CheckedChanged += new System.EventHandler(this.chkUseCustomThickness_CheckedChanged);
      // 
      // trkDefaultThickness
      // 
      this.trkDefaultThickness.EditValue = 1;
      this.trkDefaultThickness.Location = new System.Drawing.Point(368, 98);
      this.trkDefaultThickness.Name = "trkDefaultThickness";
      this.trkDefaultThickness.Properties.Maximum = 5;
      this.trkDefaultThickness.Properties.Minimum = 1;
      this.trkDefaultThickness.Size = new System.Drawing.Size(171, 45);
      this.trkDefaultThickness.TabIndex = 25;
      this.trkDefaultThickness.Value = 1;
      this.trkDefaultThickness.ValueChanged += new System.EventHandler(this.trkDefaultThickness_ValueChanged);
      // 
      // labelControl2
      // 
      this.labelControl2.Location = new System.Drawing.Point(260, 107);
      this.labelControl2.Name = "labelControl2";
      this.labelControl2.Size = new System.Drawing.Size(86, 13);
      this.labelControl2.TabIndex = 26;
      this.labelControl2.Text = "Default thickness:";
      // 
      // labelControl3
      // 
      this.labelControl3.Location = new System.Drawing.Point(386, 384);
      this.labelControl3.Name = "labelControl3";
      this.labelControl3.Size = new System.Drawing.Size(6, 13);
      this.labelControl3.TabIndex = 27;
      this.labelControl3.Text = "1";
      // 
      // labelControl4
      // 
      this.labelControl4.Location = new System.Drawing.Point(541, 383);
      this.labelControl4.Name = "labelControl4";
      this.labelControl4.Size = new System.Drawing.Size(6, 13);
      this.labelControl4.TabIndex = 28;
      this.labelControl4.Text = "5";
      // 
      // labelControl5
      // 
      this.labelControl5.Location = new System.Drawing.Point(377, 130);
      this.labelControl5.Name = "labelControl5";
      this.labelControl5.Size = new System.Drawing.Size(6, 13);
      this.labelControl5.TabIndex = 29;
      this.labelControl5.Text = "1";
      // 
      // labelControl6
      // 
      this.labelControl6.Location = new System.Drawing.Point(532, 130);
      this.labelControl6.Name = "labelControl6";
      this.labelControl6.Size = new System.Drawing.Size(6, 13);
      this.labelControl6.TabIndex = 30;
      this.labelControl6.Text = "5";
      // 
      // chkQuickEnabled
      // 
      this.chkQuickEnabled.AutoSize = true;
      this.chkQuickEnabled.Location = new System.Drawing.Point(273, 448);
      this.chkQuickEnabled.Name = "chkQuickEnabled";
      this.chkQuickEnabled.Size = new System.Drawing.Size(130, 17);
      this.chkQuickEnabled.TabIndex = 31;
      this.chkQuickEnabled.Text = "Structural highlighting";
      this.chkQuickEnabled.Visible = false;
      // 
      // OptStructuralHighlighting
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.Controls.Add(this.chkQuickEnabled);
      this.Controls.Add(this.labelControl6);
      this.Controls.Add(this.labelControl5);
      this.Controls.Add(this.labelControl4);
      this.Controls.Add(this.labelControl3);
      this.Controls.Add(this.labelControl2);
      this.Controls.Add(this.trkDefaultThickness);
      this.Controls.Add(this.chkUseCustomThickness);
      this.Controls.Add(this.trkCustomThickness);
      this.Controls.Add(this.ElementsTab);
      this.Controls.Add(this.chkTagLine);
      this.Controls.Add(this.rbnDrawWithDiagonalLines);
      this.Controls.Add(this.rbnUseSingleVerticalLine);
      this.Controls.Add(this.label8);
      this.Controls.Add(this.rbnUseHorizontalAndVerticalLines);
      this.Controls.Add(this.label6);
      this.Controls.Add(this.label7);
      this.Controls.Add(this.label5);
      this.Controls.Add(this.label4);
      this.Controls.Add(this.chkDoNotShowLinesConnectingThisElement);
      this.Controls.Add(this.lblCustomOverrides);
      this.Controls.Add(this.trkCustomOpacity);
      this.Controls.Add(this.clrCustomLineColor);
      this.Controls.Add(this.trkDefaultOpacity);
      this.Controls.Add(this.clrDefaultLineColor);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.chkUseCustomOpacity);
      this.Controls.Add(this.chkUseCustomColor);
      this.Controls.Add(this.chkEnabled);
      this.Controls.Add(this.label3);
      this.Name = "OptStructuralHighlighting";
      this.Size = new System.Drawing.Size(593, 542);
      this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptStructuralHighlighting_CommitChanges);
      this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptStructuralHighlighting_PreparePage);
      this.CancelChanges += new DevExpress.CodeRush.Core.OptionsPage.CancelChangesEventHandler(this.OptStructuralHighlighting_CancelChanges);
      this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptStructuralHighlighting_RestoreDefaults);
      ((System.ComponentModel.ISupportInitialize)(this.clrDefaultLineColor.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.trkDefaultOpacity.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.trkDefaultOpacity)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.trkCustomOpacity.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.trkCustomOpacity)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.clrCustomLineColor.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkUseCustomColor.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkUseCustomOpacity.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkEnabled.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkDoNotShowLinesConnectingThisElement.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.rbnUseHorizontalAndVerticalLines.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.rbnUseSingleVerticalLine.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.rbnDrawWithDiagonalLines.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkTagLine.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.ElementsTab)).EndInit();
      this.ElementsTab.ResumeLayout(false);
      this.xtraTabPage1.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.lstStructuralElements)).EndInit();
      this.xtraTabPage2.ResumeLayout(false);
      this.xtraTabPage2.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this._TxtXmlElement.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.lstStructuralXmlElements)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.trkCustomThickness.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.trkCustomThickness)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkUseCustomThickness.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.trkDefaultThickness.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.trkDefaultThickness)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      // Only the designer component container is disposed here; the controls are released by
      // base.Dispose.
      if (disposing)
      {
        if (components != null)
          components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Changed Events
    /// <summary>
    /// Default opacity feeds the pens drawn in DrawItemCore, so both lists are repainted rather
    /// than only the visible one.
    /// </summary>
    private void trkOpacity_Scroll(object sender, EventArgs e)
    {
      lstStructuralElements.Invalidate();
      lstStructuralXmlElements.Invalidate();
    }
    #endregion

    #region ReloadElementList
    /// <summary>
    /// Rebuilds both lists from the collection: XmlElement settings go to the Xml list, and every
    /// other element type goes to the General list. Any current selection in either list is lost.
    /// </summary>
    void ReloadElementList()
    {
      lstStructuralElements.Items.Clear();
      lstStructuralXmlElements.Items.Clear();
      foreach (StructuralElementSetting elementSetting in _StructuralElementSettingCollection)
      {
          if (elementSetting.ElementType == LanguageElementType.XmlElement)
          {
              lstStructuralXmlElements.Items.Add(elementSetting);
          }
          else
          {
              lstStructuralElements.Items.Add(elementSetting);
          }
      }
    }
    #endregion

    #region OptStructuralHighlighting_PreparePage
    private void OptStructuralHighlighting_PreparePage(object sender, OptionsPageStorageEventArgs ea)
    {
      OnPreparePage(ea);
    }

    /// <summary>
    /// Shared by PreparePage and HandleOptionsChanged. Apply the theme colors first, then load and
    /// list the elements, then the globals. The selection is restored last, so
    /// UpdateControlsFromElement finds the selected item in the active list.
    /// </summary>
    void OnPreparePage(OptionsPageStorageEventArgs ea)
    {
      #region Theme Colors
      lstStructuralElements.BackColor = CodeRush.VSSettings.BackgroundColor;
      lstStructuralElements.ForeColor = CodeRush.VSSettings.PlainText.ForegroundColor;
      lstStructuralXmlElements.BackColor = CodeRush.VSSettings.BackgroundColor;
      lstStructuralXmlElements.ForeColor = CodeRush.VSSettings.PlainText.ForegroundColor;
      #endregion

      // Load fills the existing collection object, so the list items created next refer to the
      // loaded settings.
      _StructuralElementSettingCollection.Load( "StructuralHighlighting", ea.Storage );
      ReloadElementList();

      int lastTab = ea.Storage.ReadInt32("Session", "LastTab", 0);
      int lastIndex = ea.Storage.ReadInt32("Session", "LastIndex", 0);
      int lastXmlIndex = ea.Storage.ReadInt32("Session", "LastXmlIndex", 0);

      clrDefaultLineColor.Color = ea.Storage.ReadColor( "Globals", "DefaultColor", Color.Blue );
      trkDefaultOpacity.Value = ea.Storage.ReadInt32( "Globals", "DefaultOpacity", 75 );
      trkDefaultThickness.Value = ea.Storage.ReadInt32("Globals", "DefaultThickness", StructuralElementSetting.DefaultThickness);
      chkEnabled.Checked      = ea.Storage.ReadBoolean( "Globals", "Enabled", true );
      // The three line-style radios are stored as separate booleans. AllowDiagonalLines wins over
      // UseSingleVerticalLine, and when neither is set the horizontal-and-vertical style is
      // chosen, so missing keys give that default.
      if (ea.Storage.ReadBoolean("Globals", "AllowDiagonalLines", false))
         rbnDrawWithDiagonalLines.Checked = true;
      else if (ea.Storage.ReadBoolean("Globals", "UseSingleVerticalLine", false))
         rbnUseSingleVerticalLine.Checked = true;
      else
         rbnUseHorizontalAndVerticalLines.Checked = true;
      chkTagLine.Checked = ea.Storage.ReadBoolean("Globals", "UseTagLines", true);

      // The tab stored as 1 or 2 is restored only when the index is inside the matching list. For
      // example, LastTab 2 with index 3 and four Xml items selects the fourth Xml item. With any
      // other tab value, or an out-of-range index, the selection is left as it is.
      if (lastTab == 1 && lastIndex >= 0 && lastIndex < this.lstStructuralElements.Items.Count)
      {
         ElementsTab.SelectedTabPage = xtraTabPage1;
         lstStructuralElements.SelectedIndex = lastIndex;
      }
      else if (lastTab==2 && lastIndex>=0 && lastIndex < this.lstStructuralXmlElements.Items.Count)
      {
          ElementsTab.SelectedTabPage = xtraTabPage2;
          lstStructuralXmlElements.SelectedIndex = lastIndex;
      }

      UpdateControlsFromElement();
    }

    /// <summary>
    /// Reruns the whole prepare path so that storage changed elsewhere replaces everything the page
    /// shows, including unsaved edits.
    /// </summary>
    protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea)
    {
      OnPreparePage(ea);
    }
    #endregion

    #region OptStructuralHighlighting_CommitChanges
    /// <summary>
    /// All three radio booleans are written, so exactly one of them is true in storage after a
    /// commit.
    /// </summary>
    private void OptStructuralHighlighting_CommitChanges(object sender, OptionsPageStorageEventArgs ea)
    {
      _StructuralElementSettingCollection.Save( "StructuralHighlighting", ea.Storage );
      this.WriteSelectedIndex(ea.Storage);

      ea.Storage.WriteColor( "Globals", "DefaultColor", clrDefaultLineColor.Color );
      ea.Storage.WriteInt32( "Globals", "DefaultOpacity", trkDefaultOpacity.Value );
      ea.Storage.WriteInt32( "Globals", "DefaultThickness", trkDefaultThickness.Value );
      ea.Storage.WriteBoolean( "Globals", "Enabled", chkEnabled.Checked );
      ea.Storage.WriteBoolean("Globals", "AllowDiagonalLines", rbnDrawWithDiagonalLines.Checked);
      ea.Storage.WriteBoolean("Globals", "UseSingleVerticalLine", rbnUseSingleVerticalLine.Checked);
      ea.Storage.WriteBoolean("Globals", "UseHorizontalAndVerticalLine", rbnUseHorizontalAndVerticalLines.Checked);
      ea.Storage.WriteBoolean("Globals", "UseTagLines", chkTagLine.Checked);
    }

    /// <summary>
    /// Tab 1 is General and tab 2 is Xml. SelectedIndex may be -1 when nothing is selected, and
    /// OnPreparePage then skips the restore.
    /// </summary>
    void WriteSelectedIndex(DecoupledStorage ds)
    {
      int tabID, selectedIndex;

      if (ElementsTab.SelectedTabPage == xtraTabPage1)
      {
         tabID = 1;
         selectedIndex = lstStructuralElements.SelectedIndex;
      }
      else
      {
         tabID = 2;
         selectedIndex = lstStructuralXmlElements.SelectedIndex;
      }

      ds.WriteInt32("Session", "LastTab", tabID);
      ds.WriteInt32("Session", "LastIndex", selectedIndex);
    }
    #endregion

    #region OptStructuralHighlighting_CancelChanges
    /// <summary>
    /// Cancel still records the tab and selection, so reopening the page returns to them even
    /// though setting edits are discarded.
    /// </summary>
    private void OptStructuralHighlighting_CancelChanges(object sender, OptionsPageStorageEventArgs ea)
    {
        this.WriteSelectedIndex(ea.Storage);
    }
    #endregion

    #region GetActiveLst
    /// <summary>
    /// Any tab other than the General page maps to the Xml list, so this never returns null.
    /// </summary>
    ListBoxControl GetActiveLst()
    {
        if (ElementsTab.SelectedTabPage == xtraTabPage1)
            return lstStructuralElements;

        return lstStructuralXmlElements;
    }
    #endregion
    #region OptStructuralHighlighting_RestoreDefaults
    /// <summary>
    /// Resets the collection and global controls to their defaults but keeps the user's place. The
    /// old index is clamped to the new list size: index 7 with five items becomes 4, and an empty
    /// list gives -1, so no selection is set.
    /// </summary>
    private void OptStructuralHighlighting_RestoreDefaults(object sender, OptionsPageEventArgs ea)
    {
        ListBoxControl activeList = GetActiveLst();
        if (activeList == null)
            return;
        int selIndex = activeList.SelectedIndex; // hold the selected index

        // Both lists are cleared and refilled with the new default setting objects, which is why
        // the index was saved first.
        _StructuralElementSettingCollection.InitializeWithDefaults();
        ReloadElementList();

        clrDefaultLineColor.Color = Color.Blue;
        trkDefaultOpacity.Value = 75;
        trkDefaultThickness.Value = 1;
        chkEnabled.Checked = true;
        rbnUseHorizontalAndVerticalLines.Checked = true;

        // restore selected index...
        if (selIndex >= activeList.Items.Count)
            selIndex = activeList.Items.Count - 1;
        if (selIndex >= 0)
            activeList.SelectedIndex = selIndex;

        UpdateControlsFromElement();
    }
    #endregion

    /// <summary>
    /// Sets a static value on StructuralElementSetting, so the new default color is seen by every
    /// setting before commit, then repaints both lists.
    /// </summary>
    private void clrDefaultLineColor_ColorChange(object sender, EventArgs e)
    {
      StructuralElementSetting.DefaultColor = clrDefaultLineColor.Color;
      lstStructuralElements.Invalidate();
      lstStructuralXmlElements.Invalidate();
    }

    #region UpdateElementFromControls, UpdateControlsFromElement
    /// <summary>
    /// Copies the override controls into one setting. The color, opacity and thickness values are
    /// copied only when their override box is checked, so unchecking an override keeps the
    /// element's last custom value.
    /// </summary>
    void UpdateElementFromControls(StructuralElementSetting setting)
    {
      setting.UseCustomColor        = chkUseCustomColor.Checked;
      setting.UseCustomOpacity      = chkUseCustomOpacity.Checked;
      setting.UseCustomThickness    = chkUseCustomThickness.Checked;
      setting.ShouldPaint           = !chkDoNotShowLinesConnectingThisElement.Checked;

      if (setting.UseCustomColor)
        setting.Color      = clrCustomLineColor.Color;
      if (setting.UseCustomOpacity)
        setting.Opacity    = trkCustomOpacity.Value;
      if (setting.UseCustomThickness)
        setting.Thickness  = trkCustomThickness.Value;
    }

    /// <summary>
    /// Fills the override controls from the selected item of the active list; nothing changes when
    /// there is no selection.
    /// </summary>
    void UpdateControlsFromElement()
    {
      ListBoxControl activeList = GetActiveLst();
      if (activeList == null)
         return;

      StructuralElementSetting item = activeList.SelectedItem as StructuralElementSetting;
      UpdateControlsFromElement(item);
    }

    void UpdateControlsFromElement(StructuralElementSetting setting)
    {
      if (setting == null)
        return;
      // A nested call made while controls are already being filled returns at once. The flag is
      // cleared in finally so an exception cannot leave editing disabled.
      if (_UpdatingInternally)
        return;
      _UpdatingInternally = true;
      try
      {
          chkUseCustomColor.Checked = setting.UseCustomColor;
          chkUseCustomOpacity.Checked = setting.UseCustomOpacity;
          chkUseCustomThickness.Checked = setting.UseCustomThickness;
          chkDoNotShowLinesConnectingThisElement.Checked = !setting.ShouldPaint;
          clrCustomLineColor.Color = setting.Color;
          trkCustomOpacity.Value = setting.Opacity;
          trkCustomThickness.Value = setting.Thickness;
      }
      finally
      {
         _UpdatingInternally = false;
      }
    }

    /// <summary>
    /// Applies the override controls to every selected item in the active list, not just the
    /// focused one. It is skipped while the controls are being filled from an element.
    /// </summary>
    void UpdateSelectedElements()
    {
      if (_UpdatingInternally)
        return;
      _UpdatingInternally = true;
      ListBoxControl activeList = GetActiveLst();
      System.Collections.ICollection selItems = activeList.SelectedItems;
      try
      {
          foreach (StructuralElementSetting element in selItems)
            UpdateElementFromControls( element );
      }
      finally
      {
         _UpdatingInternally = false;
      }

      // Repaints only the active list, since only its items were changed.
      activeList.Invalidate();
    }

    void UpdateSelectedElements(object sender, EventArgs e)
    {
      UpdateSelectedElements();
    }
    #endregion

    #region EnableCustomControls related CheckChanged events
    /// <summary>
    /// When an element's lines are suppressed, all override controls are disabled. Otherwise each
    /// color, opacity or thickness editor is enabled only while its override box is checked.
    /// </summary>
    void EnableCustomControls()
    {
      bool elementShouldPaint = !chkDoNotShowLinesConnectingThisElement.Checked;

      chkUseCustomColor.Enabled       = elementShouldPaint;
      chkUseCustomOpacity.Enabled     = elementShouldPaint;
      chkUseCustomThickness.Enabled   = elementShouldPaint;
      clrCustomLineColor.Enabled      = elementShouldPaint && chkUseCustomColor.Checked;
      trkCustomOpacity.Enabled        = elementShouldPaint && chkUseCustomOpacity.Checked;
      trkCustomThickness.Enabled      = elementShouldPaint && chkUseCustomThickness.Checked;
    }

    /// <summary>
    /// Suppression both changes which controls are enabled and is copied into the selected settings
    /// as ShouldPaint.
    /// </summary>
    private void chkDoNotShowLinesConnectingThisElement_CheckedChanged(object sender, EventArgs e)
    {
      EnableCustomControls();
      UpdateSelectedElements();
    }

    private void chkUseCustomColor_CheckedChanged(object sender, EventArgs e)
    {
      EnableCustomControls();
    }

    private void chkUseCustomOpacity_CheckedChanged(object sender, EventArgs e)
    {
      EnableCustomControls();
    }
    #endregion

    private void lstStructuralXmlElements_DrawItem(object sender, DevExpress.ZenmeRix.Controls.XtraEditors.ListBoxDrawItemEventArgs e)
    {
        DrawItemCore(lstStructuralXmlElements.Items[e.Index] as StructuralElementSetting, e);
    }

    /// <summary>
    /// Owner-draws one list row: the element name in its color, a selection highlight, and a sample
    /// line in the element's pen. Setting e.Handled suppresses the default drawing.
    /// </summary>
    private void DrawItemCore(StructuralElementSetting thisItem, DevExpress.ZenmeRix.Controls.XtraEditors.ListBoxDrawItemEventArgs e)
    {
        if (thisItem == null || e == null)
            return;

        Color displayColor = thisItem.Color;
        // Elements whose lines are suppressed get their text color blended toward transparent and
        // no sample line.
        if (!thisItem.ShouldPaint)
            displayColor = CodeRush.Color.Blend(displayColor, Color.Transparent);

        // Find out how wide the item's text is
        SizeF sizF = e.Graphics.MeasureString(thisItem.Name, e.Appearance.Font);
        // One pixel is added to the measured text size and the fractional part is dropped. For
        // example, text 40.3 wide gives intWidth 41, so the highlight covers x 0 to 41 and the
        // rest of the row starts at 41.
        int intWidth = (int)sizF.Width + 1;
        int intHeight = (int)sizF.Height + 1;

        // Only exact state values match: Selected, Focus, or both together. A selected row then
        // uses the editor's selected-text colors for its text and highlight.
        if (e.State == DrawItemState.Selected || e.State == DrawItemState.Focus || e.State == (DrawItemState.Focus | DrawItemState.Selected))
        {
            // User has selected this item...
            FontAndColorSetting selectedText = CodeRush.VSSettings.SelectedText;
            displayColor = selectedText.ForegroundColor;
            Color bgColor = selectedText.BackgroundColor;
            using (Brush brush = new SolidBrush(bgColor))
            {
                // Draw highlight behind text
                Rectangle rectFill = new Rectangle(e.Bounds.X, e.Bounds.Y, intWidth, intHeight);
                // The dotted border fills the remainder of the row. With bounds width 233 and
                // intWidth 41, it starts at x 41 and is 190 wide, leaving two pixels at the right
                // edge.
                e.Graphics.FillRectangle(brush, rectFill);

                // Draw box outline following text
                Rectangle rectBorder = new Rectangle(e.Bounds.X + intWidth, e.Bounds.Y, e.Bounds.Width - intWidth - 2, intHeight - 1);
                using (Pen p = new Pen(bgColor, 1))
                {
                    p.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                    e.Graphics.DrawRectangle(p, rectBorder);
                }
            }
        }

        // Draw the text
        using (Brush brush = new SolidBrush(displayColor))
        {
            e.Graphics.DrawString(thisItem.Name, e.Appearance.Font, brush, e.Bounds);
        }
        if (thisItem.ShouldPaint)
        {
            // The current default controls are passed, not stored values, so uncommitted changes
            // to the default color, opacity or thickness show immediately in the preview.
            using (Pen pen = thisItem.CreatePen(clrDefaultLineColor.Color, trkDefaultOpacity.Value, trkDefaultThickness.Value))
            {
                // The sample line runs across the vertical middle of the row, from just after the
                // text to two pixels before the right edge.
                int Y = e.Bounds.Top + e.Bounds.Height / 2;
                Point point1 = new Point(e.Bounds.Left + intWidth, Y);
                Point point2 = new Point(e.Bounds.Left + e.Bounds.Width - 2, Y);
                e.Graphics.DrawLine(pen, point1, point2);
            }
        }

        e.Handled = true;
    }

    private void lstStructuralXmlElements_SelectedIndexChanged(object sender, EventArgs e)
    {
        StructuralElementSetting element = lstStructuralXmlElements.SelectedItem as StructuralElementSetting;
        if (element == null)
            return;
        this.UpdateControlsFromElement(element);
    }

    /// <summary>
    /// Adds a new XmlElement setting named by the text box. An empty name, or a name the collection
    /// already holds for XmlElement, is ignored. The same object is added to the collection and the
    /// Xml list, so no reload is needed.
    /// </summary>
    private void addXmlElement_Click(object sender, EventArgs e)
    {
        string elementName = this._TxtXmlElement.Text;
        if (string.IsNullOrEmpty(elementName))
           return;
        if (_StructuralElementSettingCollection.Find(LanguageElementType.XmlElement, elementName)!=null)
            return;
        StructuralElementSetting s = new StructuralElementSetting(elementName, LanguageElementType.XmlElement);
        _StructuralElementSettingCollection.Add(s);
        this.lstStructuralXmlElements.Items.Add(s);
    }

    /// <summary>
    /// Removes the selected Xml setting from the list, and from the collection only when it is
    /// there. Nothing happens when no item is selected.
    /// </summary>
    private void simpleButton1_Click(object sender, EventArgs e)
    {
        StructuralElementSetting s = lstStructuralXmlElements.SelectedItem as StructuralElementSetting;
        if (s == null)
            return;
        lstStructuralXmlElements.Items.Remove(s);
        if (_StructuralElementSettingCollection.Contains(s))
           _StructuralElementSettingCollection.Remove(s);
    }

    #region Thickness Related Events
    /// <summary>
    /// Thickness changes are written directly, only to the focused item and only when its
    /// custom-thickness override is on. This does not check _UpdatingInternally.
    /// </summary>
    private void trkCustomThickness_ValueChanged(object sender, EventArgs e)
    {
      ListBoxControl activeList = GetActiveLst();
      if (activeList == null)
        return;
      StructuralElementSetting selectedElement = activeList.SelectedItem as StructuralElementSetting;
      if ( selectedElement == null || !selectedElement.UseCustomThickness )
          return;
      selectedElement.Thickness = trkCustomThickness.Value;
      activeList.Invalidate();
    }

    /// <summary>
    /// Default thickness is used by the preview pens, so both lists are repainted.
    /// </summary>
    private void trkDefaultThickness_ValueChanged(object sender, EventArgs e)
    {
      lstStructuralElements.Invalidate();
      lstStructuralXmlElements.Invalidate();
    }
    #endregion

    private void chkUseCustomThickness_CheckedChanged(object sender, EventArgs e)
    {
        EnableCustomControls();
    }

    /// <summary>
    /// The thickness checkbox splits its work between two events: CheckedChanged updates which
    /// controls are enabled, and CheckStateChanged pushes the new state into the selected settings.
    /// </summary>
    private void chkUseCustomThickness_CheckStateChanged(object sender, EventArgs e)
    {
        UpdateSelectedElements();
    }

    private void lstStructuralElements_DrawItem(object sender, ListBoxDrawItemEventArgs e)
    {
        DrawItemCore(lstStructuralElements.Items[e.Index] as StructuralElementSetting, e);
    }

    private void lstStructuralElements_SelectedIndexChanged(object sender, EventArgs e)
    {
        StructuralElementSetting element = lstStructuralElements.SelectedItem as StructuralElementSetting;
        if (element == null)
            return;
        this.UpdateControlsFromElement(element);
    }

    /// <summary>
    /// On a tab switch the override controls show the new tab's selected element. If that tab has
    /// no selection, they keep showing the previous element's values.
    /// </summary>
    private void ElementsTab_SelectedPageChanged(object sender, DevExpress.ZenmeRix.Controls.XtraTab.TabPageChangedEventArgs e)
    {
        StructuralElementSetting element = GetActiveLst().SelectedItem as StructuralElementSetting;
        if (element == null)
           return;
        UpdateControlsFromElement(element);
    }
  }
}
