/*
 * Options page for a unit test runner window, with two settings: what a double-click on a test
 * item does, and colors for test results. PreparePage and RestoreDefaults fill the controls
 * through PrepareControls. Later list, radio and swatch events write into the selected
 * ColorSetting, copy it back to the controls with TransferToControls and rebuild a sample HTML
 * report with UpdateBrowser. Every handler shares the _Updating flag, so control changes the code
 * makes itself return early instead of re-entering. Options and ReportHelper are created on first
 * use.
 */
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Testing;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Controls.LookAndFeel;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using Drawing=System.Drawing;

namespace CR_UnitTestRunner{
  /// <summary>
  /// The page also implements IColorSamplePreviewProvider through GetPreview, which hands out a
  /// browser showing the same sample report.
  /// </summary>
  [UserLevel(UserLevel.NewUser)]
  public class OptTestRunnerWindow : OptionsPage, IColorSamplePreviewProvider{
    TestRunnerWindowOptions _Options;
    DetailsReportHelper _ReportHelper;
    /// <summary>
    /// True while code is changing controls or settings; the change handlers check it and return
    /// early.
    /// </summary>
    bool _Updating;

    public OptTestRunnerWindow(){
      InitializeComponent();
    }

    protected override void Initialize(){
      base.Initialize();

      // Dispose removes this subscription.
      EventNexus.ColorSettingsChanged += ehColorSettingsChanged;
    }

    public override string PageName{
      get{ return GetPageName();}
    }
    public override string Category{
      get{ return GetCategory();}
    }

    public static string GetCategory(){ return "Unit Testing"; }
    public static string GetPageName(){ return "Test Runner Window"; }

    void PrepareControls() {
      // Guards the radio and list changes below, so their handlers do not run against a
      // half-filled list.
      _Updating = true;
      try {
        SetCheckEditStates();

        lbColors.Items.Clear();
        // The list is flat: each group item is followed by its settings. Index 0 is the first
        // group header and index 1 is normally its first setting.
        foreach (ColorGroup g in System.Enum.GetValues(typeof(ColorGroup))) {
          lbColors.Items.Add(g);
          foreach (ColorSetting s in Options.Colors[g])
            lbColors.Items.Add(s);
        }
      }
      finally {
        _Updating = false;
      }
      // Set after the flag is cleared so lbColors_SelectedIndexChanged runs and loads that
      // setting. If index 1 is another group header, the handler moves on by one.
      lbColors.SelectedIndex = 1; // Skip group item

      // The preview rebuild is posted to the current context, so it runs after the current message
      // finishes rather than inline.
      SynchronizationContext.Current.Post((b) => {
        UpdateBrowser();
      }, null);
    }

    /// <summary>
    /// Only one radio of the pair is checked here; the shared RadioGroupIndex 1 clears the other.
    /// </summary>
    private void SetCheckEditStates() {
      if (Options.GotoTestOnDoubleClick)
        rbDoubleClickGoto.CheckState = CheckState.Checked;
      else
        rbDoubleClickRun.CheckState = CheckState.Checked;
    }

    /// <summary>
    /// Builds a placeholder test with empty file and attribute data, only for the sample report.
    /// </summary>
    private TestMethod GetTestMethod(string name, string type, UnitTestProvider provider) {
      return new TestMethod(new Method(name), provider, new TypeDeclaration(type), string.Empty, new string[0], string.Empty);
    }

    /// <summary>
    /// Fills the report with three fixed results: passed, failed with exception text and ignored.
    /// All three use the first registered provider. With no providers the report stays cleared.
    /// </summary>
    private void UpdateBrowser() {
      ReportHelper.ClearResults();

      UnitTestProvider[] providers = UnitTestService.Instance.Providers.ToArray();
      if (providers == null || providers.Length == 0)
        return;

      UnitTestProvider provider = providers[0];

      TestMethod m = GetTestMethod("Test1", "Class1", provider);
      TestResult r = new TestResult(TestStatus.Passed);
      m.SetResult(r);
      ReportHelper.AppendTestResults(m);

      TestMethod m2 = GetTestMethod("Test2", "Class1", provider);
      TestResult r2 = new TestResult(TestStatus.Failed, "Expected: ABCDEFGH\r\nBut was:  ACBDFEGH");
      r2.SetExceptionFields("Exception message", " at Namespace1.Namespace2.Class1.Test2(Type1 name1, Type2 name2) in C:\\TestFolder\\TestFile.cs:line 123\r\n", string.Empty, string.Empty, string.Empty);
      m2.SetResult(r2);
      ReportHelper.AppendTestResults(m2);

      TestMethod m3 = GetTestMethod("Test3", "Class1", provider);
      TestResult r3 = new TestResult(TestStatus.Ignored, "Ignore reason");
      m3.SetResult(r3);
      ReportHelper.AppendTestResults(m3);

      // Reloads the HTML file the ReportHelper getter navigated to.
      wbSamplePreview.Refresh();
    }

    /// <summary>
    /// Clears the whole row with the list background, then paints the item appearance from 15 px
    /// in, leaving a plain strip that indents settings under their group.
    /// </summary>
    void DrawSetting(ColorSetting color, ListBoxDrawItemEventArgs e) {
      if (color == null || e == null)
        return;

      e.Handled = true;
      using (Drawing.Brush brush = new SolidBrush(lbColors.BackColor))
        e.Graphics.FillRectangle(brush, e.Bounds);

      Rectangle rect = e.Bounds;
      rect.X += 15;
      e.Graphics.FillRectangle(e.Appearance.GetBackBrush(e.Cache), rect);
      e.Graphics.DrawString(color.Description, lbColors.Font, e.Appearance.GetForeBrush(e.Cache), rect);
    }

    void DrawGroup(ColorGroup group, ListBoxDrawItemEventArgs e) {
      e.Handled = true;

      // Horizontal gradient (angle 0) from the look-and-feel highlight color to the list
      // background.
      Color lColor = LookAndFeelHelper.GetSystemColor(UserLookAndFeel.Default.ActiveLookAndFeel, SystemColors.Highlight);
      using (Brush l = new Drawing.Drawing2D.LinearGradientBrush(e.Bounds, lColor, lbColors.BackColor, 0f))
        e.Graphics.FillRectangle(l, e.Bounds);

      Color textColor = LookAndFeelHelper.GetSystemColor(UserLookAndFeel.Default.ActiveLookAndFeel, SystemColors.HighlightText);
      using (Brush textBrush = new SolidBrush(textColor))
        e.Graphics.DrawString(WindowColorSettings.GetGroupName(group), lbColors.Font, textBrush, e.Bounds);
    }

    /// <summary>
    /// Copies a setting into the radios and swatch. Setting Checked raises rbColor_CheckedChanged,
    /// which sees _Updating and returns.
    /// </summary>
    void TransferToControls(ColorSetting color) {
      if (color == null || _Updating)
        return;

      _Updating = true;
      try {
        if (color.UseVsColor)
          rbUseVSColor.Checked = true;
        else
          rbCustomColor.Checked = true;

        clrswCustomColor.Enabled = !rbUseVSColor.Checked;
        // The stored color is loaded even when the swatch is disabled, so switching to custom
        // shows it at once.
        clrswCustomColor.Color = color.Color;
      }
      finally {
        _Updating = false;
      }
    }

    /// <summary>
    /// Reloads from storage and resets only the double-click radios; the color list is not rebuilt
    /// here.
    /// </summary>
    protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea){
      Options.Load();
      SetCheckEditStates();
    }

    private TestRunnerWindowOptions Options {
      get{
        if (_Options == null){
          _Options = new TestRunnerWindowOptions();
          _Options.Load();
        }
        return _Options; 
      }
    }
    /// <summary>
    /// Built on first access with passed, failed and ignored details all shown, so the preview has
    /// all three samples. Only then is wbSamplePreview pointed at the report file.
    /// </summary>
    private DetailsReportHelper ReportHelper {
      get{
        if (_ReportHelper == null) {
          _ReportHelper = new DetailsReportHelper(Options);
          ReportHelper.Options.DetailsInTreeView = true;
          ReportHelper.Options.DetailsShowFailed = true;
          ReportHelper.Options.DetailsShowIgnored = true;
          ReportHelper.Options.DetailsShowPassed = true;
          wbSamplePreview.Navigate(_ReportHelper.HtmlResultFile);
        }
        return _ReportHelper; 
      }
    }

    /// <summary>
    /// Rebuilds the sample results first, then returns a new browser set up like wbSamplePreview on
    /// the same file.
    /// </summary>
    public System.Windows.Forms.Control GetPreview(ColorSetting setting) {
      UpdateBrowser();

      WebBrowser browser = new WebBrowser();
      browser.AllowNavigation = false;
      browser.AllowWebBrowserDrop = false;
      browser.Dock = DockStyle.Fill;
      browser.MinimumSize = new System.Drawing.Size(20, 20);
      browser.Name = "wbSamplePreview";
      browser.ScriptErrorsSuppressed = true;
      browser.Size = new System.Drawing.Size(522, 154);
      browser.TabStop = false;
      browser.WebBrowserShortcutsEnabled = false;
      browser.Navigate(ReportHelper.HtmlResultFile);
      return browser;
    }

    void clrswCustomColor_ColorChange(object sender, System.EventArgs e) {
      if (_Updating)
        return;

      ColorSetting color = lbColors.SelectedItem as ColorSetting;
      if (color == null)
        return;

      try {
        // Guards the write so a settings-change notification it may raise is ignored by
        // ehColorSettingsChanged.
        _Updating = true;
        color.Color = clrswCustomColor.Color;
      }
      finally {
        _Updating = false;
      }
      // Called after the flag is cleared; otherwise TransferToControls would return at once.
      TransferToControls(color);
      UpdateBrowser();
    }

    void OptTestRunnerWindow_PreparePage(object sender, OptionsPageStorageEventArgs ea) {
      Options.Colors.OnPrepareOptionsPage();
      PrepareControls();
    }
    void OptTestRunnerWindow_RestoreDefaults(object sender, OptionsPageEventArgs ea) {
      Options.SetDefault();
      PrepareControls();
    }
    /// <summary>
    /// The double-click choice is saved through Options; the colors are committed on their own.
    /// </summary>
    void OptTestRunnerWindow_CommitChanges(object sender, CommitChangesEventArgs ea) {
      Options.GotoTestOnDoubleClick = rbDoubleClickGoto.Checked;
      Options.Save();
      Options.Colors.CommitChanges();
    }
    void OptTestRunnerWindow_CancelChanges(object sender, OptionsPageStorageEventArgs ea) {
      // Only the color settings are reverted here.
      Options.Colors.CancelChanges();
    }
    void lbColors_SelectedIndexChanged(object sender, System.EventArgs e) {
      if (_Updating || lbColors.SelectedIndex < 0)
        return;

      ColorSetting color = lbColors.SelectedItem as ColorSetting;
      // A group header was picked: selection moves to the next item, which re-enters this handler.
      // A header in the last row stays selected.
      if (color == null) {
        if (lbColors.SelectedIndex < lbColors.Items.Count - 1)
          lbColors.SelectedIndex++;
        return;
      }

      TransferToControls(color);
      UpdateBrowser();
    }
    void lbColors_DrawItem(object sender, ListBoxDrawItemEventArgs e) {
      if (e.Item is ColorGroup)
        DrawGroup((ColorGroup)e.Item, e);
      else
        DrawSetting(e.Item as ColorSetting, e);
    }

    /// <summary>
    /// Radio handler shared by both color radios. Checking one also unchecks the other, so it can
    /// run twice per click; both calls read the same final state.
    /// </summary>
    private void rbColor_CheckedChanged(object sender, System.EventArgs e) {
      ColorSetting color = lbColors.SelectedItem as ColorSetting;
      if (color == null || _Updating)
        return;

      try {
        _Updating = true;
        color.UseVsColor = rbUseVSColor.Checked;
        clrswCustomColor.Enabled = rbCustomColor.Checked;
      }
      finally {
        _Updating = false;
      }
      TransferToControls(color);
      UpdateBrowser();
    }

    void ehColorSettingsChanged(ColorSettingsChangedEventArgs ea) {
      // Reacts only to color-change notices for the group named like this page, and only when the
      // page itself is not writing.
      if (_Updating || ea.Group == null || ea.Group.Name != GetPageName())
        return;
      TransferToControls(lbColors.SelectedItem as ColorSetting);
      UpdateBrowser();
    }

    protected override void Dispose(bool disposing) {
      // Undoes the subscription made in Initialize.
      EventNexus.ColorSettingsChanged -= ehColorSettingsChanged;
      if (disposing && (components != null)) { components.Dispose(); }
      base.Dispose(disposing);
    }

    #region Component Designer generated code
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Label label1;
    private DevExpress.CodeRush.UserControls.ColorSwatch clrswCustomColor;
    private System.Windows.Forms.WebBrowser wbSamplePreview;
    private System.Windows.Forms.Label lSample;
    private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbUseVSColor;
    private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbCustomColor;
    private ListBoxControl lbColors;
    private System.Windows.Forms.Label label2;
    private CheckEdit rbDoubleClickRun;
    private CheckEdit rbDoubleClickGoto;

    /// <summary>
    /// The two color radios share RadioGroupIndex 0 and the two double-click radios share 1, so
    /// each pair acts as one choice.
    /// </summary>
    void InitializeComponent() {
      this.label1 = new System.Windows.Forms.Label();
      this.clrswCustomColor = new DevExpress.CodeRush.UserControls.ColorSwatch();
      this.lSample = new System.Windows.Forms.Label();
      this.rbUseVSColor = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.rbCustomColor = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.lbColors = new DevExpress.ZenmeRix.Controls.XtraEditors.ListBoxControl();
      this.label2 = new System.Windows.Forms.Label();
      this.rbDoubleClickRun = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.rbDoubleClickGoto = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.wbSamplePreview = new System.Windows.Forms.WebBrowser();
      ((System.ComponentModel.ISupportInitialize)(this.clrswCustomColor.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.rbUseVSColor.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.rbCustomColor.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.lbColors)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.rbDoubleClickRun.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.rbDoubleClickGoto.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      this.SuspendLayout();
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Font = new Drawing.Font("Microsoft Sans Serif", 8.25F, Drawing.FontStyle.Bold, Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.label1.Location = new System.Drawing.Point(3, 71);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(115, 13);
      this.label1.TabIndex = 1;
      this.label1.Text = "Test Result Colors:";
      // 
      // clrswCustomColor
      // 
      this.clrswCustomColor.Color = System.Drawing.SystemColors.Control;
      this.clrswCustomColor.Cursor = System.Windows.Forms.Cursors.Hand;
      this.clrswCustomColor.DropDownOnMouseHover = false;
      this.clrswCustomColor.InternalCloseOnLostFocus = true;
      this.clrswCustomColor.InternalCloseOnOuterMouseClick = true;
      this.clrswCustomColor.Location = new System.Drawing.Point(269, 108);
      this.clrswCustomColor.Name = "clrswCustomColor";
      this.clrswCustomColor.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
      this.clrswCustomColor.Properties.PopupSizeable = false;
      this.clrswCustomColor.Properties.ShowPopupCloseButton = false;
      this.clrswCustomColor.ShowColorName = false;
      this.clrswCustomColor.Size = new System.Drawing.Size(152, 20);
      this.clrswCustomColor.TabIndex = 4;
      this.clrswCustomColor.ToolTip = null;
      this.clrswCustomColor.ColorChange += new System.EventHandler(this.clrswCustomColor_ColorChange);
      // 
      // lSample
      // 
      this.lSample.AutoSize = true;
      this.lSample.Location = new System.Drawing.Point(3, 300);
      this.lSample.Name = "lSample";
      this.lSample.Size = new System.Drawing.Size(86, 13);
      this.lSample.TabIndex = 7;
      this.lSample.Text = "Sample preview:";
      // 
      // rbUseVSColor
      // 
      this.rbUseVSColor.Location = new System.Drawing.Point(168, 85);
      this.rbUseVSColor.Name = "rbUseVSColor";
      this.rbUseVSColor.Properties.AutoWidth = true;
      this.rbUseVSColor.Properties.Caption = "Use color from Visual Studio settings";
      this.rbUseVSColor.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
      this.rbUseVSColor.Properties.RadioGroupIndex = 0;
      this.rbUseVSColor.Size = new System.Drawing.Size(194, 18);
      this.rbUseVSColor.TabIndex = 8;
      this.rbUseVSColor.TabStop = false;
      this.rbUseVSColor.CheckedChanged += new System.EventHandler(this.rbColor_CheckedChanged);
      // 
      // rbCustomColor
      // 
      this.rbCustomColor.Location = new System.Drawing.Point(168, 109);
      this.rbCustomColor.Name = "rbCustomColor";
      this.rbCustomColor.Properties.AutoWidth = true;
      this.rbCustomColor.Properties.Caption = "Custom color:";
      this.rbCustomColor.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
      this.rbCustomColor.Properties.RadioGroupIndex = 0;
      this.rbCustomColor.Size = new System.Drawing.Size(87, 18);
      this.rbCustomColor.TabIndex = 9;
      this.rbCustomColor.TabStop = false;
      this.rbCustomColor.CheckedChanged += new System.EventHandler(this.rbColor_CheckedChanged);
      // 
      // lbColors
      // 
      this.lbColors.Location = new System.Drawing.Point(19, 87);
      this.lbColors.Name = "lbColors";
      this.lbColors.Size = new System.Drawing.Size(143, 210);
      this.lbColors.TabIndex = 10;
      this.lbColors.SelectedIndexChanged += new System.EventHandler(this.lbColors_SelectedIndexChanged);
      this.lbColors.DrawItem += new DevExpress.ZenmeRix.Controls.XtraEditors.ListBoxDrawItemEventHandler(this.lbColors_DrawItem);
      // 
      // label2
      // 
      this.label2.AutoSize = true;
      this.label2.Font = new Drawing.Font("Microsoft Sans Serif", 8.25F, Drawing.FontStyle.Bold, Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.label2.Location = new System.Drawing.Point(3, 0);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(152, 13);
      this.label2.TabIndex = 12;
      this.label2.Text = "On test item double-click:";
      // 
      // rbDoubleClickRun
      // 
      this.rbDoubleClickRun.Location = new System.Drawing.Point(17, 16);
      this.rbDoubleClickRun.Name = "rbDoubleClickRun";
      this.rbDoubleClickRun.Properties.Caption = "Execute test";
      this.rbDoubleClickRun.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
      this.rbDoubleClickRun.Properties.RadioGroupIndex = 1;
      this.rbDoubleClickRun.Size = new System.Drawing.Size(178, 18);
      this.rbDoubleClickRun.TabIndex = 14;
      this.rbDoubleClickRun.TabStop = false;
      // 
      // rbDoubleClickGoto
      // 
      this.rbDoubleClickGoto.Location = new System.Drawing.Point(17, 40);
      this.rbDoubleClickGoto.Name = "rbDoubleClickGoto";
      this.rbDoubleClickGoto.Properties.Caption = "Show test code in editor";
      this.rbDoubleClickGoto.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
      this.rbDoubleClickGoto.Properties.RadioGroupIndex = 1;
      this.rbDoubleClickGoto.Size = new System.Drawing.Size(178, 18);
      this.rbDoubleClickGoto.TabIndex = 15;
      this.rbDoubleClickGoto.TabStop = false;
      // 
      // wbSamplePreview
      // 
      this.wbSamplePreview.AllowNavigation = false;
      this.wbSamplePreview.AllowWebBrowserDrop = false;
      this.wbSamplePreview.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.wbSamplePreview.Location = new System.Drawing.Point(0, 316);
      this.wbSamplePreview.MinimumSize = new System.Drawing.Size(20, 20);
      this.wbSamplePreview.Name = "wbSamplePreview";
      this.wbSamplePreview.ScriptErrorsSuppressed = true;
      this.wbSamplePreview.Size = new System.Drawing.Size(522, 154);
      this.wbSamplePreview.TabIndex = 6;
      this.wbSamplePreview.TabStop = false;
      this.wbSamplePreview.WebBrowserShortcutsEnabled = false;
      // 
      // OptTestRunnerWindow
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.rbDoubleClickGoto);
      this.Controls.Add(this.rbDoubleClickRun);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.lbColors);
      this.Controls.Add(this.rbCustomColor);
      this.Controls.Add(this.rbUseVSColor);
      this.Controls.Add(this.lSample);
      this.Controls.Add(this.wbSamplePreview);
      this.Controls.Add(this.clrswCustomColor);
      this.Controls.Add(this.label1);
      this.Name = "OptTestRunnerWindow";
      this.Size = new System.Drawing.Size(522, 470);
      this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptTestRunnerWindow_CommitChanges);
      this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptTestRunnerWindow_PreparePage);
      this.CancelChanges += new DevExpress.CodeRush.Core.OptionsPage.CancelChangesEventHandler(this.OptTestRunnerWindow_CancelChanges);
      this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptTestRunnerWindow_RestoreDefaults);
      ((System.ComponentModel.ISupportInitialize)(this.clrswCustomColor.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.rbUseVSColor.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.rbCustomColor.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.lbColors)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.rbDoubleClickRun.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.rbDoubleClickGoto.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion
  }
}
