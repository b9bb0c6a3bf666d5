/*
 * An options page for a training window. It reads stored settings into a color list and a set of
 * check boxes, writes the user's edits back into Settings, and after each visible edit redraws an
 * embedded browser preview from fixed sample report arguments. PreparePage and
 * HandleOptionsChanged run the read-fill-render sequence, while CommitChanges, CancelChanges and
 * RestoreDefaults forward to Settings and Settings.Colors. A shared _Updating flag tells the
 * change handlers to skip writing back while the code itself is setting control state. A second,
 * lazily created browser is handed out through GetPreview to show color scheme previews.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.UserControls;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraEditors.ViewInfo;
using EnvDTE;

namespace CR_TrainingWindow {
  [UserLevel(UserLevel.NewUser)]
  public class OptTrainingWindow : OptionsPage, IColorSamplePreviewProvider {
    /// <summary>
    /// Set while values are pushed into controls. BlockCheckedChanged, TransferSettingToControls
    /// and TransferControlsToSetting return early while it is true, so programmatic SetCheckState
    /// calls do not write back into Settings.
    /// </summary>
    private bool _Updating;
    /// <summary>
    /// Backing field for SchemeBrowser. This is a separate instance from _PreviewBrowser, which
    /// InitializeComponent creates and places in panel1.
    /// </summary>
    private CRWindowBrowser schemeBrowser;

    protected override void Initialize() {
      base.Initialize();
    }
    private IContainer components;
    private CRWindowBrowser _PreviewBrowser;
    private System.Windows.Forms.Label lSample;
    private DevExpress.ZenmeRix.Controls.XtraEditors.ListBoxControl lbColors;
    private DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl panelControl1;
    private DevExpress.CodeRush.UserControls.ColorSwatch clswColor;
    private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit _UseCustomColor;
    private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit _UseDefaultColor;
    private System.Windows.Forms.Label _DefaultColor;
    private System.Windows.Forms.Panel panel1;
    private DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl panelControl2;
    private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit _ShowShortcuts;
    private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit _ShowJumpTo;
    private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit _ShowCode;
    private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit _ShowRefactor;
    private System.Windows.Forms.Label label1;
    private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit GoToEditor;
    private System.Windows.Forms.Label label2;
    private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit ShowMnemonicsForTypes;
    private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit UnderlineMnemonics;
    private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit UseTypesGrouping;

    #region Scheme Browser
    /// <summary>
    /// Built on first access with the same layout values as _PreviewBrowser, then reused. Nothing
    /// here adds it to this page's Controls; it reaches the screen only through GetPreview.
    /// </summary>
    private CRWindowBrowser SchemeBrowser {
      get {
        if(schemeBrowser == null) {
          schemeBrowser = new CRWindowBrowser();
          schemeBrowser.Dock = DockStyle.Fill;
          schemeBrowser.Location = new System.Drawing.Point(0, 17);
          schemeBrowser.Margin = new Padding(2);
          schemeBrowser.MinimumSize = new Size(17, 20);
          schemeBrowser.Name = "_PreviewBrowser";
          schemeBrowser.Size = new Size(616, 280);
        }
        return schemeBrowser;
      }
    }
    #endregion
    /// <summary>
    /// The setting argument is not used. Each call hands the same browser to FilesManager, renders
    /// freshly built sample arguments into it, and returns it.
    /// </summary>
    public Control GetPreview(ColorSetting setting) {
      FilesManager.Manager.ActivateSchemePreviewBrowser(SchemeBrowser);
      FilesManager.Manager.CreateSchemePreviewReport(GetFakeArgs());
      return SchemeBrowser;
    }

    /// <summary>
    /// Returns null when the list is empty. It also returns null when a group header string is
    /// selected, because the cast with as fails.
    /// </summary>
    private ColorElement GetSelectedColorElement() {
      if(lbColors.Items == null || lbColors.Items.Count <= 0)
        return null;
      return lbColors.SelectedItem as ColorElement;
    }
    /// <summary>
    /// Fills lbColors with each group name followed by that group's settings. For example, settings
    /// A(g1), B(g2), C(g1) give the items "g1", A, C, "g2", B. If Settings.Colors is null, the
    /// existing items are left untouched.
    /// </summary>
    private void BuildColorsListBox() {
      TrainingWindowColorSettings colorSettings = Settings.Colors;
      if(colorSettings == null)
        return;
      lbColors.Items.Clear();
      Dictionary<string, List<TWColorSetting>> groupsDict = new Dictionary<string, List<TWColorSetting>>();
      foreach(TWColorSetting colorSetting in colorSettings)
      {
        List<TWColorSetting> colorsOfGroup = null;
        // When the group is not yet a key, colorsOfGroup stays null and the next block creates and
        // stores its list. As a result, each group header always has at least one setting after
        // it.
        if(groupsDict.ContainsKey(colorSetting.GroupName))
          colorsOfGroup = groupsDict[colorSetting.GroupName];
        if(colorsOfGroup == null) {
          colorsOfGroup = new List<TWColorSetting>();
          groupsDict[colorSetting.GroupName] = colorsOfGroup;
        }
        if(colorsOfGroup != null)
          colorsOfGroup.Add(colorSetting);
      }
      foreach(string groupName in groupsDict.Keys) {
        lbColors.Items.Add(groupName);
        foreach(TWColorSetting colorSetting in groupsDict[groupName]) {
          lbColors.Items.Add(colorSetting);
        }
      }
    }
    private void PrepareOptions() {

      BuildColorsListBox();
      // Index 0 is always a group header, so index 1 is the first color setting. Changing the
      // selection raises SelectedIndexChanged, which loads that setting into the color controls.
      if(lbColors.Items != null && lbColors.Items.Count > 1)
        lbColors.SelectedIndex = 1;

      // BlockCheckedChanged rewrites all seven flags from the current box states. If it ran midway
      // through this fill, boxes not yet set would overwrite the values just read. For example,
      // after _ShowRefactor is set, ShowCodeBlock would be reset from a stale _ShowCode.
      _Updating = true;
      try {
        _ShowRefactor.SetCheckState(GetCheckState(Settings.ShowRefactorBlock));
        _ShowCode.SetCheckState(GetCheckState(Settings.ShowCodeBlock));
        _ShowJumpTo.SetCheckState(GetCheckState(Settings.ShowJumpToBlock));
        _ShowShortcuts.SetCheckState(GetCheckState(Settings.ShowShortcutsBlock));
        GoToEditor.SetCheckState(GetCheckState(Settings.GoToEditor));

        UseTypesGrouping.SetCheckState(GetCheckState(Settings.ShowGroupingTypesColor));
        ShowMnemonicsForTypes.SetCheckState(GetCheckState(Settings.ShowMnemonicsForTypes));
        UnderlineMnemonics.SetCheckState(GetCheckState(Settings.ShowUnderlineMnemonics));
      } finally {
        _Updating = false;
      }

    }
    private System.Windows.Forms.CheckState GetCheckState(bool check) {
      if(check)
        return System.Windows.Forms.CheckState.Checked;
      else
        return System.Windows.Forms.CheckState.Unchecked;
    }
    /// <summary>
    /// The order matters. Colors are prepared and settings are read before the controls are filled,
    /// so the controls and the preview both reflect the freshly read values.
    /// </summary>
    private void OnPreparePage() {
      Settings.Colors.OnPrepareOptionsPage();
      Settings.ReadSettings();
      PrepareOptions();
      UpdateBrowser();
    }
    protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea) {      
      OnPreparePage();
    }
    private void OptTrainingWindow_PreparePage(object sender, OptionsPageStorageEventArgs ea) {
      // Removing the handler before adding it keeps repeated PreparePage calls from attaching it
      // more than once.
      EventNexus.ColorSettingsChanged -= ehColorSettingsChanged;
      EventNexus.ColorSettingsChanged += ehColorSettingsChanged;
      OnPreparePage();
    }
    /// <summary>
    /// Color changes are committed to Settings.Colors before Settings.WriteSettings runs.
    /// </summary>
    private void OptTrainingWindow_CommitChanges(object sender, CommitChangesEventArgs ea) {
      Settings.Colors.CommitChanges();
      Settings.WriteSettings();
    }

    /// <summary>
    /// Builds a new sample ReportArgs on every call. The names of t4 and t5 contain ?TestType?, the
    /// same key under which four mnemonic entries are added below.
    /// </summary>
    private ReportArgs GetFakeArgs() {
      ReportArgs args = ReportArgs.GetEmpty();

      Template t1 = new Template("testTemplate");
      Template t2 = new Template("testSecondaryTrigger");
      t2.ExpansionTrigger = ExpansionTriggerOption.Right;

      Template t3 = new Template("testBothTriggers");
      t3.ExpansionTrigger = ExpansionTriggerOption.Both;

      Template t4 = new Template("testWithVariants?TestType?");

      Template t5 = new Template("tes?TestType?Dynamic");

      args.SetTemplates("test", new Template[] { t1, t2, t3, t4, t5 });

      args.AddMnemonicListElement("TestType", "a", "TestTypeA");
      args.AddMnemonicListElement("TestType", "b", "TestTypeB");
      args.AddMnemonicListElement("TestType", "c", "TestTypeC");
      args.AddMnemonicListElement("TestType", "t", "DynamicType");
      args.SetActiveTemplate("TemplateName", "TestNamespace", "This is template expanding sample.", " Template expansion text");


      // Only pi1 gets a key collection. Its single entry, "keys", matches the text placed in the
      // FeatureShortcut div further down.
      System.Collections.Specialized.StringCollection keys = new System.Collections.Specialized.StringCollection();
      keys.Add("keys");
      ProviderInfoItem pi1 = new ProviderInfoItem("refactor provider", keys);
      ProviderInfoItem pi2 = new ProviderInfoItem("code provider", null);
      ProviderInfoItem pi3 = new ProviderInfoItem("jump to provider", null);

      ProviderInfoList pil = ProviderInfoList.GetEmptyProviderInfoList();
      pil.AddInfoItemByProviderName("Refactor!", pi1);
      pil.AddInfoItemByProviderName("Code!", pi2);
      pil.AddInfoItemByProviderName("Jump to", pi3);
      args.SetProviderInfoList(pil);

      // The shortcuts block is a line break followed by caption, body and key divs, then an empty
      // div with the ClearFloatLeft style.
      StringBuilder sb = new StringBuilder();
      sb.Append("<br/>");
      sb.Append(FileReport.GetDivBlock("Shortcuts", new string[] { "ShortcutsBlockCaptionStyle" }));
      sb.Append(FileReport.GetDivBlock("shortcuts", new string[] { "ShortcutsBlockStyle" }));
      sb.Append(FileReport.GetDivBlock("keys", new string[] { "FeatureShortcut" }));
      sb.Append(FileReport.GetDivBlock("", new string[] { "ClearFloatLeft" }));
      args.SetShortcutsBlock(sb.ToString());

      return args;
    }

    /// <summary>
    /// Rebuilds the page's own preview from scratch. It is called after every edit that can change
    /// what the preview shows.
    /// </summary>
    private void UpdateBrowser() {
      FilesManager.Manager.CreatePreviewReport(_PreviewBrowser, GetFakeArgs());
    }

    public static string GetCategory() {
      return @"Editor\Training";
    }

    /// <summary>
    /// Besides naming the page, this value is matched against the color group's FullName in
    /// ehColorSettingsChanged.
    /// </summary>
    public static string GetPageName() {
      return "Training Window";
    }

    public static UserLevel GetLevel() {
      return CodeRush.Options.GetLevel(typeof(OptTrainingWindow));
    }
    /// <summary>
    /// Restores defaults in memory without calling ReadSettings, then refills the controls and
    /// redraws the preview.
    /// </summary>
    private void OptTrainingWindow_RestoreDefaults(object sender, OptionsPageEventArgs ea) {
      Settings.Colors.RestoreDefaults();
      Settings.RestoreDeaults();
      PrepareOptions();
      UpdateBrowser();
    }

    /// <summary>
    /// Selecting a group header moves the selection to the next item, which re-raises this event
    /// and loads that setting. Every header is followed by a setting, so the move always lands on
    /// one. For example, clicking "g2" at index 3 selects B at index 4.
    /// </summary>
    private void lbColors_SelectedIndexChanged(object sender, EventArgs e) {
      if(lbColors.SelectedItem is TWColorSetting)
        TransferSettingToControls(lbColors.SelectedItem as TWColorSetting);
      else
        if(lbColors.SelectedIndex < lbColors.Items.Count - 1)
          lbColors.SelectedIndex = lbColors.SelectedIndex + 1;
    }
    /// <summary>
    /// Attached only to _UseCustomColor, which shares RadioGroupIndex 0 with _UseDefaultColor. It
    /// enables whichever color control matches the choice. When TransferSettingToControls triggers
    /// it, the write-back is skipped through _Updating, but the preview is still redrawn.
    /// </summary>
    private void CheckedChanged(object sender, EventArgs e) {
      _DefaultColor.Enabled = _UseDefaultColor.Checked;
      clswColor.Enabled = _UseCustomColor.Checked;
      TransferControlsToSetting();
      UpdateBrowser();
    }
    private void lbColors_DrawItem(object sender, ListBoxDrawItemEventArgs e) {
      ViewHelper.DrawLbColorsItem(e, lbColors.Font);
    }

    /// <summary>
    /// Uses the color of the bound setting when DefaultBindingColorSetting is set and the lookup
    /// finds it. Otherwise it falls back to DefaultColor.
    /// </summary>
    private Color GetDefaultColor(TWColorSetting colorElement) {
      if(!string.IsNullOrEmpty(colorElement.DefaultBindingColorSetting)) {
        ColorSetting defaultColorSetting = CodeRush.Color.GetColorSetting(colorElement.DefaultBindingGroup, colorElement.DefaultBindingColorSetting);
        if(defaultColorSetting != null)
          return defaultColorSetting.Color;
      }
      return colorElement.DefaultColor;
    }
    /// <summary>
    /// Returns without changes for null, as with a header item, and while another update is
    /// running.
    /// </summary>
    private void TransferSettingToControls(TWColorSetting colorSetting) {
      if(colorSetting == null || _Updating)
        return;
      _Updating = true;
      try {
        _DefaultColor.BackColor = GetDefaultColor(colorSetting);
        clswColor.SetColor(colorSetting.Color);
        bool isDefaulColor = false;
        // The setting counts as default if it is bound to its default binding, or if its color
        // equals DefaultColor. A custom color that happens to equal DefaultColor therefore shows
        // as Default.
        if(colorSetting.Binding != null && colorSetting.Binding.Name == colorSetting.DefaultBindingColorSetting)
          isDefaulColor = true;
        if(colorSetting.Color == colorSetting.DefaultColor)
          isDefaulColor = true;
        if(isDefaulColor) {
          _UseDefaultColor.SetCheckState(CheckState.Checked);
          _UseCustomColor.SetCheckState(CheckState.Unchecked);
          _DefaultColor.Enabled = true;
          clswColor.Enabled = false;
        } else {
          _UseDefaultColor.SetCheckState(CheckState.Unchecked);
          _UseCustomColor.SetCheckState(CheckState.Checked);
          _DefaultColor.Enabled = false;
          clswColor.Enabled = true;
        }
      } finally {
        _Updating = false;
      }
    }

    /// <summary>
    /// Picks one of three outcomes. If Custom is checked, it takes the swatch color. If there is no
    /// binding name, it takes DefaultColor. If the binding is missing or differs, it binds to the
    /// looked-up setting, or uses DefaultColor when the lookup fails. A setting already bound to
    /// its default is left unchanged. Early returns still reset _Updating in finally.
    /// </summary>
    private void TransferControlsToSetting() {
      if(_Updating)
        return;
      try {
        _Updating = true;
        TWColorSetting colorElement = lbColors.SelectedItem as TWColorSetting;
        if(colorElement == null)
          return;
        if(_UseCustomColor.Checked) {
          colorElement.Color = clswColor.Color;
          return;
        }
        if(string.IsNullOrEmpty(colorElement.DefaultBindingColorSetting)) {
          colorElement.Color = colorElement.DefaultColor;
          return;
        }
        if(colorElement.Binding == null || colorElement.Binding.Name != colorElement.DefaultBindingColorSetting) {
          ColorSetting defaultColorSetting = CodeRush.Color.GetColorSetting(colorElement.DefaultBindingGroup, colorElement.DefaultBindingColorSetting);
          if(defaultColorSetting != null) {
            colorElement.Binding = defaultColorSetting;
            return;
          }
          colorElement.Color = colorElement.DefaultColor;
        }
      } finally {
        _Updating = false;
      }
    }
    /// <summary>
    /// Each swatch change is stored in the selected setting at once and the preview is redrawn.
    /// </summary>
    private void ehclswColor_ColorChange(object sender, EventArgs e) {
      TransferControlsToSetting();
      UpdateBrowser();
    }

    /// <summary>
    /// Every flag is copied on each change, so one handler serves all six boxes that are wired to
    /// it.
    /// </summary>
    private void BlockCheckedChanged(object sender, EventArgs e) {
      if(_Updating)
        return;
      Settings.ShowRefactorBlock = _ShowRefactor.Checked;
      Settings.ShowCodeBlock = _ShowCode.Checked;
      Settings.ShowJumpToBlock = _ShowJumpTo.Checked;
      Settings.ShowShortcutsBlock = _ShowShortcuts.Checked;
      Settings.ShowUnderlineMnemonics = UnderlineMnemonics.Checked;
      Settings.ShowMnemonicsForTypes = ShowMnemonicsForTypes.Checked;
      Settings.ShowGroupingTypesColor = UseTypesGrouping.Checked;
      UpdateBrowser();
    }

    /// <summary>
    /// This flag is not part of the preview, so the browser is not redrawn. The handler also writes
    /// without checking _Updating.
    /// </summary>
    private void GoToEditor_CheckedChanged(object sender, EventArgs e) {
      Settings.GoToEditor = GoToEditor.Checked;
    }

    /// <summary>
    /// Discards color edits, re-reads the stored settings, and resets the preview style page.
    /// </summary>
    private void OptTrainingWindow_CancelChanges(object sender, OptionsPageStorageEventArgs ea) {
      Settings.Colors.CancelChanges();
      Settings.ReadSettings();
      FilesManager.Manager.ResetStylePage();
    }

    /// <summary>
    /// Reacts only to the color group whose FullName equals this page's name, then reloads the
    /// selected setting into the controls.
    /// </summary>
    private void ehColorSettingsChanged(ColorSettingsChangedEventArgs ea) {
      if(ea.Group.FullName != GetPageName())
        return;
      TransferSettingToControls(lbColors.SelectedItem as TWColorSetting);
    }

    public OptTrainingWindow() {
      InitializeComponent();
    }
    protected override void Dispose(bool disposing) {
      // Detaching from EventNexus means the event no longer holds a reference to this disposed
      // page.
      if(disposing)
        EventNexus.ColorSettingsChanged -= ehColorSettingsChanged;
      if(disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the layout and wires the event handlers. The Default and Custom check edits share
    /// radio group 0, and UseTypesGrouping starts out checked until PrepareOptions sets it.
    /// </summary>
    private void InitializeComponent() {
      this.lSample = new System.Windows.Forms.Label();
      this.lbColors = new DevExpress.ZenmeRix.Controls.XtraEditors.ListBoxControl();
      this.panelControl1 = new DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl();
      this._DefaultColor = new System.Windows.Forms.Label();
      this._UseDefaultColor = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this._UseCustomColor = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.clswColor = new DevExpress.CodeRush.UserControls.ColorSwatch();
      this.panel1 = new System.Windows.Forms.Panel();
      this._PreviewBrowser = new CR_TrainingWindow.CRWindowBrowser();
      this.panelControl2 = new DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl();
      this._ShowShortcuts = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this._ShowJumpTo = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this._ShowCode = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this._ShowRefactor = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.label1 = new System.Windows.Forms.Label();
      this.GoToEditor = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.label2 = new System.Windows.Forms.Label();
      this.ShowMnemonicsForTypes = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.UnderlineMnemonics = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.UseTypesGrouping = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.lbColors)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
      this.panelControl1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this._UseDefaultColor.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this._UseCustomColor.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.clswColor.Properties)).BeginInit();
      this.panel1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.panelControl2)).BeginInit();
      this.panelControl2.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this._ShowShortcuts.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this._ShowJumpTo.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this._ShowCode.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this._ShowRefactor.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.GoToEditor.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.ShowMnemonicsForTypes.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.UnderlineMnemonics.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.UseTypesGrouping.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      this.SuspendLayout();
      // 
      // lSample
      // 
      this.lSample.AutoSize = true;
      this.lSample.Dock = System.Windows.Forms.DockStyle.Top;
      this.lSample.Location = new System.Drawing.Point(0, 0);
      this.lSample.Name = "lSample";
      this.lSample.Size = new System.Drawing.Size(108, 17);
      this.lSample.TabIndex = 8;
      this.lSample.Text = "Sample preview:";
      // 
      // lbColors
      // 
      this.lbColors.Location = new System.Drawing.Point(13, 23);
      this.lbColors.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
      this.lbColors.Name = "lbColors";
      this.lbColors.Size = new System.Drawing.Size(167, 162);
      this.lbColors.TabIndex = 11;
      this.lbColors.SelectedIndexChanged += new System.EventHandler(this.lbColors_SelectedIndexChanged);
      this.lbColors.DrawItem += new DevExpress.ZenmeRix.Controls.XtraEditors.ListBoxDrawItemEventHandler(this.lbColors_DrawItem);
      // 
      // panelControl1
      // 
      this.panelControl1.Controls.Add(this._DefaultColor);
      this.panelControl1.Controls.Add(this._UseDefaultColor);
      this.panelControl1.Controls.Add(this._UseCustomColor);
      this.panelControl1.Controls.Add(this.clswColor);
      this.panelControl1.Controls.Add(this.lbColors);
      this.panelControl1.Location = new System.Drawing.Point(16, 78);
      this.panelControl1.Margin = new System.Windows.Forms.Padding(2);
      this.panelControl1.Name = "panelControl1";
      this.panelControl1.Size = new System.Drawing.Size(286, 199);
      this.panelControl1.TabIndex = 12;
      // 
      // _DefaultColor
      // 
      this._DefaultColor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this._DefaultColor.Location = new System.Drawing.Point(195, 50);
      this._DefaultColor.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
      this._DefaultColor.Name = "_DefaultColor";
      this._DefaultColor.Size = new System.Drawing.Size(75, 20);
      this._DefaultColor.TabIndex = 18;
      // 
      // _UseDefaultColor
      // 
      this._UseDefaultColor.Location = new System.Drawing.Point(194, 25);
      this._UseDefaultColor.Margin = new System.Windows.Forms.Padding(2);
      this._UseDefaultColor.Name = "_UseDefaultColor";
      this._UseDefaultColor.Properties.Caption = "Default:";
      this._UseDefaultColor.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(-1));
      this._UseDefaultColor.Properties.RadioGroupIndex = 0;
      this._UseDefaultColor.Size = new System.Drawing.Size(77, 21);
      this._UseDefaultColor.TabIndex = 17;
      this._UseDefaultColor.TabStop = false;
      // 
      // _UseCustomColor
      // 
      this._UseCustomColor.Location = new System.Drawing.Point(193, 89);
      this._UseCustomColor.Margin = new System.Windows.Forms.Padding(2);
      this._UseCustomColor.Name = "_UseCustomColor";
      this._UseCustomColor.Properties.Caption = "Custom:";
      this._UseCustomColor.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(-1));
      this._UseCustomColor.Properties.RadioGroupIndex = 0;
      this._UseCustomColor.Size = new System.Drawing.Size(86, 21);
      this._UseCustomColor.TabIndex = 16;
      this._UseCustomColor.TabStop = false;
      this._UseCustomColor.CheckedChanged += new System.EventHandler(this.CheckedChanged);
      // 
      // clswColor
      // 
      this.clswColor.Color = System.Drawing.SystemColors.Control;
      this.clswColor.Cursor = System.Windows.Forms.Cursors.Hand;
      this.clswColor.DropDownOnMouseHover = false;
      this.clswColor.InternalCloseOnLostFocus = true;
      this.clswColor.InternalCloseOnOuterMouseClick = true;
      this.clswColor.Location = new System.Drawing.Point(195, 114);
      this.clswColor.Margin = new System.Windows.Forms.Padding(2);
      this.clswColor.Name = "clswColor";
      this.clswColor.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
      this.clswColor.Properties.PopupSizeable = false;
      this.clswColor.Properties.ShowPopupCloseButton = false;
      this.clswColor.ShowColorName = false;
      this.clswColor.Size = new System.Drawing.Size(75, 23);
      this.clswColor.TabIndex = 14;
      this.clswColor.ToolTip = null;
      this.clswColor.ColorChange += new System.EventHandler(this.ehclswColor_ColorChange);
      // 
      // panel1
      // 
      this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.panel1.Controls.Add(this._PreviewBrowser);
      this.panel1.Controls.Add(this.lSample);
      this.panel1.Location = new System.Drawing.Point(2, 292);
      this.panel1.Margin = new System.Windows.Forms.Padding(2);
      this.panel1.Name = "panel1";
      this.panel1.Size = new System.Drawing.Size(616, 297);
      this.panel1.TabIndex = 13;
      // 
      // _PreviewBrowser
      // 
      this._PreviewBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
      this._PreviewBrowser.Location = new System.Drawing.Point(0, 17);
      this._PreviewBrowser.Margin = new System.Windows.Forms.Padding(2);
      this._PreviewBrowser.MinimumSize = new System.Drawing.Size(17, 20);
      this._PreviewBrowser.Name = "_PreviewBrowser";
      this._PreviewBrowser.Size = new System.Drawing.Size(616, 280);
      this._PreviewBrowser.TabIndex = 4;
      // 
      // panelControl2
      // 
      this.panelControl2.Controls.Add(this._ShowShortcuts);
      this.panelControl2.Controls.Add(this._ShowJumpTo);
      this.panelControl2.Controls.Add(this._ShowCode);
      this.panelControl2.Controls.Add(this._ShowRefactor);
      this.panelControl2.Location = new System.Drawing.Point(317, 78);
      this.panelControl2.Margin = new System.Windows.Forms.Padding(2);
      this.panelControl2.Name = "panelControl2";
      this.panelControl2.Size = new System.Drawing.Size(284, 137);
      this.panelControl2.TabIndex = 15;
      // 
      // _ShowShortcuts
      // 
      this._ShowShortcuts.Location = new System.Drawing.Point(12, 103);
      this._ShowShortcuts.Margin = new System.Windows.Forms.Padding(2);
      this._ShowShortcuts.Name = "_ShowShortcuts";
      this._ShowShortcuts.Properties.Caption = "Shortcuts";
      this._ShowShortcuts.Size = new System.Drawing.Size(98, 21);
      this._ShowShortcuts.TabIndex = 7;
      this._ShowShortcuts.CheckedChanged += new System.EventHandler(this.BlockCheckedChanged);
      // 
      // _ShowJumpTo
      // 
      this._ShowJumpTo.Location = new System.Drawing.Point(12, 76);
      this._ShowJumpTo.Margin = new System.Windows.Forms.Padding(2);
      this._ShowJumpTo.Name = "_ShowJumpTo";
      this._ShowJumpTo.Properties.Caption = "Jump to";
      this._ShowJumpTo.Size = new System.Drawing.Size(98, 21);
      this._ShowJumpTo.TabIndex = 6;
      this._ShowJumpTo.CheckedChanged += new System.EventHandler(this.BlockCheckedChanged);
      // 
      // _ShowCode
      // 
      this._ShowCode.Location = new System.Drawing.Point(12, 49);
      this._ShowCode.Margin = new System.Windows.Forms.Padding(2);
      this._ShowCode.Name = "_ShowCode";
      this._ShowCode.Properties.Caption = "Code";
      this._ShowCode.Size = new System.Drawing.Size(98, 21);
      this._ShowCode.TabIndex = 5;
      this._ShowCode.CheckedChanged += new System.EventHandler(this.BlockCheckedChanged);
      // 
      // _ShowRefactor
      // 
      this._ShowRefactor.Location = new System.Drawing.Point(12, 21);
      this._ShowRefactor.Margin = new System.Windows.Forms.Padding(2);
      this._ShowRefactor.Name = "_ShowRefactor";
      this._ShowRefactor.Properties.Caption = "Refactor";
      this._ShowRefactor.Size = new System.Drawing.Size(98, 21);
      this._ShowRefactor.TabIndex = 4;
      this._ShowRefactor.CheckedChanged += new System.EventHandler(this.BlockCheckedChanged);
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(324, 70);
      this.label1.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(84, 17);
      this.label1.TabIndex = 16;
      this.label1.Text = "Show blocks";
      // 
      // GoToEditor
      // 
      this.GoToEditor.Location = new System.Drawing.Point(14, 16);
      this.GoToEditor.Margin = new System.Windows.Forms.Padding(2);
      this.GoToEditor.Name = "GoToEditor";
      this.GoToEditor.Properties.Caption = "Send the pressed keys to the editor if they were pressed inside the window";
      this.GoToEditor.Size = new System.Drawing.Size(568, 21);
      this.GoToEditor.TabIndex = 18;
      this.GoToEditor.CheckedChanged += new System.EventHandler(this.GoToEditor_CheckedChanged);
      // 
      // label2
      // 
      this.label2.AutoSize = true;
      this.label2.Location = new System.Drawing.Point(26, 68);
      this.label2.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(46, 17);
      this.label2.TabIndex = 19;
      this.label2.Text = "Colors";
      // 
      // ShowMnemonicsForTypes
      // 
      this.ShowMnemonicsForTypes.Location = new System.Drawing.Point(328, 256);
      this.ShowMnemonicsForTypes.Margin = new System.Windows.Forms.Padding(2);
      this.ShowMnemonicsForTypes.Name = "ShowMnemonicsForTypes";
      this.ShowMnemonicsForTypes.Properties.Caption = "Mnemonics for types";
      this.ShowMnemonicsForTypes.Size = new System.Drawing.Size(178, 21);
      this.ShowMnemonicsForTypes.TabIndex = 22;
      this.ShowMnemonicsForTypes.CheckedChanged += new System.EventHandler(this.BlockCheckedChanged);
      // 
      // UnderlineMnemonics
      // 
      this.UnderlineMnemonics.Location = new System.Drawing.Point(329, 228);
      this.UnderlineMnemonics.Margin = new System.Windows.Forms.Padding(2);
      this.UnderlineMnemonics.Name = "UnderlineMnemonics";
      this.UnderlineMnemonics.Properties.Caption = "Underline mnemonic in the template";
      this.UnderlineMnemonics.Size = new System.Drawing.Size(253, 21);
      this.UnderlineMnemonics.TabIndex = 21;
      this.UnderlineMnemonics.CheckedChanged += new System.EventHandler(this.BlockCheckedChanged);
      // 
      // UseTypesGrouping
      // 
      this.UseTypesGrouping.EditValue = true;
      this.UseTypesGrouping.Location = new System.Drawing.Point(14, 41);
      this.UseTypesGrouping.Margin = new System.Windows.Forms.Padding(2);
      this.UseTypesGrouping.Name = "UseTypesGrouping";
      this.UseTypesGrouping.Properties.Caption = "Use optional colors for type grouping";
      this.UseTypesGrouping.Size = new System.Drawing.Size(568, 21);
      this.UseTypesGrouping.TabIndex = 20;
      this.UseTypesGrouping.CheckedChanged += new System.EventHandler(this.BlockCheckedChanged);
      // 
      // OptTrainingWindow
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 16F);
      this.Controls.Add(this.ShowMnemonicsForTypes);
      this.Controls.Add(this.UnderlineMnemonics);
      this.Controls.Add(this.UseTypesGrouping);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.GoToEditor);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.panelControl2);
      this.Controls.Add(this.panel1);
      this.Controls.Add(this.panelControl1);
      this.Margin = new System.Windows.Forms.Padding(2);
      this.Name = "OptTrainingWindow";
      this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptTrainingWindow_CommitChanges);
      this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptTrainingWindow_PreparePage);
      this.CancelChanges += new DevExpress.CodeRush.Core.OptionsPage.CancelChangesEventHandler(this.OptTrainingWindow_CancelChanges);
      this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptTrainingWindow_RestoreDefaults);
      ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.lbColors)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
      this.panelControl1.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this._UseDefaultColor.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this._UseCustomColor.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.clswColor.Properties)).EndInit();
      this.panel1.ResumeLayout(false);
      this.panel1.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.panelControl2)).EndInit();
      this.panelControl2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this._ShowShortcuts.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this._ShowJumpTo.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this._ShowCode.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this._ShowRefactor.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.GoToEditor.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.ShowMnemonicsForTypes.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.UnderlineMnemonics.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.UseTypesGrouping.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    public static DecoupledStorage Storage {
      get {
        // Options storage looked up by this page's category and page name.
        return CodeRush.Options.GetStorage(GetCategory(), GetPageName());
      }
    }

    public override string Category {
      get {
        return GetCategory();
      }
    }
    public override string PageName {
      get {
        return GetPageName();
      }
    }

    public static string FullPath {
      get {
        // Evaluates to Editor\Training\Training Window.
        return GetCategory() + @"\" + GetPageName();
      }
    }
    public static void Show() {
      // Runs the Options command with FullPath so the options dialog opens on this page.
      CodeRush.Command.Execute("Options", FullPath);
    }
  }
}
