/*
 * Edits duplicate-code analysis settings held in a DuplicateCodeOptions object and moves them
 * between a DecoupledStorage and the page's controls. When the host fires PreparePage or an
 * options change, Reload loads storage into the cached Options, pushes the values into the
 * controls, and then recomputes the enabled states and the caption. CommitChanges runs the reverse
 * path: ControlsToOptions, then Save. RestoreDefaults resets the cached options and refreshes the
 * controls without saving. A quick-setting provider exposes only the real-time analysis flag; it
 * reads and writes storage through the static LoadOptions and SaveOptions rather than the cached
 * instance.
 */
namespace CR_DuplicateCodeUI
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;

    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.StaticAnalysisTools.DuplicateCode;
    using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication;
    using DevExpress.ZenmeRix.Controls.XtraEditors;

    /// <summary>
    /// Implementation of Options Page UI for Duplicated Code Analysis.
    /// Extends CRnc's OptionsPage class.
    /// </summary>
    [QuickSettingsSupported, UserLevel(UserLevel.NewUser)]
    public class OptDuplicateCode : OptionsPage
    {
        /// <summary>
        /// Base initialization runs before the quick-setting provider is created and wired.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            this.InitializeQuickSettingProvider();
        }
        /// <summary>
        /// Together with GetPageName this is the key for storage and navigation; FullPath joins
        /// them as "Editor\Code Analysis\Duplicate Code".
        /// </summary>
        public static string GetCategory()
        {
            return @"Editor\Code Analysis";
        }

        public static string GetPageName()
        {
            return "Duplicate Code";
        }

        /// <summary>
        /// Order matters here: OptionsToControls must set the checkboxes before UpdateEnabledState
        /// reads them. The caption is also formatted here, so a loaded value of 25 shows "fewer
        /// than 25 lines" even without a ValueChanged event.
        /// </summary>
        private void Reload(DecoupledStorage storage)
        {
            this.Options.Load(storage);
            this.OptionsToControls();
            this.UpdateEnabledState();
            this.chkEnableTimeSpan.Text = string.Format(STR_MarginChangesFormat,
                this.seChangedLinesCount.Value);
        }

        /// <summary>
        /// Reuses the same Reload path as PreparePage, using the storage that the event carries.
        /// </summary>
        protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea)
        {
            this.Reload(ea.Storage);
        }

        /// <summary>
        /// The {0} placeholder is filled with the changed-lines spin value; the designer caption
        /// holds the same text unformatted.
        /// </summary>
        const string STR_MarginChangesFormat = "After source code changes marginally (fewer than {0} lines), but";
        /// <summary>
        /// Working copy of the settings between load, edit and commit; it is created lazily by the
        /// Options property.
        /// </summary>
        DuplicateCodeOptions _Options;

        #region QuickEnable
        /// <summary>
        /// chkQuickEnable is the provider's visualizer. The three handlers below receive it back as
        /// args.Visualizer, and Category and Index are passed to the provider as they stand.
        /// </summary>
        private void InitializeQuickSettingProvider()
        {
            this.QuickSettingProvider = new OptionsPageQuickSettingProvider();
            this.QuickSettingProvider.SettingVisualizer = this.chkQuickEnable;
            this.QuickSettingProvider.PrepareControls += new EventHandler(ehPrepareQuickSettingControls);
            this.QuickSettingProvider.CommitChanges += new OptionsPageQuickSettingProvider.CommitChangesEventHandler(ehQuickSettingProviderCommitChanges);
            this.QuickSettingProvider.RestoreDefaults += new OptionsPageQuickSettingProvider.RestoreDefaultsEventHandler(ehQuickSettingProviderRestoreDefaults);
            this.QuickSettingProvider.Category = "Code Analysis";
            this.QuickSettingProvider.Index = 1;
        }

        /// <summary>
        /// Only the checkbox changes here: defaults are applied to a newly loaded object in memory,
        /// and nothing is saved until a commit.
        /// </summary>
        private void ehQuickSettingProviderRestoreDefaults(object sender, QuickSettingProviderRestoreDefaultsEventArgs args)
        {
            CheckEdit checkEdit = this.GetQuickSettingEnabledCheckBox(args.Visualizer);
            if (checkEdit == null)
                return;
            DuplicateCodeOptions options = LoadOptions();
            options.ResetToDefaults();
            checkEdit.Checked = options.UseRealTimeAnalysis;
        }

        /// <summary>
        /// The as cast yields null for a null or non-CheckEdit visualizer, and callers then return
        /// without doing anything.
        /// </summary>
        private CheckEdit GetQuickSettingEnabledCheckBox(Control rootControl)
        {
            return rootControl as CheckEdit;
        }

        /// <summary>
        /// The whole stored option set is loaded and only UseRealTimeAnalysis is changed, so the
        /// other settings are written back as they were stored. Afterwards CodeRush.Options is
        /// asked to reload this page by FullName.
        /// </summary>
        private void ehQuickSettingProviderCommitChanges(object sender, QuickSettingProviderCommitChangesEventArgs args)
        {
            CheckEdit checkEdit = this.GetQuickSettingEnabledCheckBox(args.Visualizer);
            if (checkEdit == null)
                return;
            bool enable = checkEdit.Checked;
            DuplicateCodeOptions options = LoadOptions();
            options.UseRealTimeAnalysis = enable;
            SaveOptions(options);
            CodeRush.Options.Reload(this.FullName);
        }

        /// <summary>
        /// Reads the stored flag straight into chkQuickEnable rather than through the event
        /// arguments.
        /// </summary>
        private void ehPrepareQuickSettingControls(object sender, EventArgs e)
        {
            DuplicateCodeOptions options = LoadOptions();
            this.chkQuickEnable.Checked = options.UseRealTimeAnalysis;
        }
        #endregion

        #region Static members

        /// <summary>
        /// Builds a new DecoupledStorage on every call from the category and page name. The Storage
        /// property instead asks CodeRush.Options for it.
        /// </summary>
        public static DecoupledStorage GetStorage()
        {
            string category = OptDuplicateCode.GetCategory();
            string pageName = OptDuplicateCode.GetPageName();
            return new DecoupledStorage(category, pageName);
        }

        /// <summary>
        /// Returns an object loaded from storage, separate from the page's private cached Options.
        /// </summary>
        public static DuplicateCodeOptions LoadOptions()
        {
            return DuplicateCodeOptions.LoadFrom(OptDuplicateCode.GetStorage());
        }

        public static void SaveOptions(DuplicateCodeOptions options)
        {
            DecoupledStorage storage = OptDuplicateCode.GetStorage();
            options.Save(storage);
        }

        /// <summary>
        /// Lazy creation lets Reload, CommitChanges and RestoreDefaults use Options before anything
        /// has been loaded.
        /// </summary>
        private DuplicateCodeOptions Options
        {
            get
            {
                if (_Options == null)
                    _Options = new DuplicateCodeOptions();
                return _Options;
            }
        }
        #endregion

        #region UI updates

        /// <summary>
        /// The label shows the raw track bar position, so position 3 reads "Analysis Level: 3".
        /// That position is mapped to a DuplicateCodeAnalysisBlockLevel by index, and the warning
        /// appears only for levels below Medium, which the labels mark as the smaller, slower
        /// blocks end.
        /// </summary>
        private void UpdateControlsOnAnalysisLevelChange()
        {
            this.lblAnalysisLevel.Text = "Analysis Level: "
                + this.uxAnalysisLevelTrackBar.Value.ToString();

            if (EnumUtils.GetEnumValueAtIndex<DuplicateCodeAnalysisBlockLevel>(
                this.uxAnalysisLevelTrackBar.Value) < DuplicateCodeAnalysisBlockLevel.Medium)
            {
                this.lblPerformanceWarning.Visible = true;
            }// if (below medium)
            else
            {
                this.lblPerformanceWarning.Visible = false;
            }// else not below medium
        }

        /// <summary>
        /// Every dependent control requires chkRealTimeAnalysis, and each spin editor also requires
        /// its own checkbox. For example, with real-time analysis on and the time span unchecked,
        /// chkEnableTimeSpan is enabled but seTimeSpan is not.
        /// </summary>
        private void UpdateEnabledState()
        {
            this.chkEnableTimeSpan.Enabled = this.chkRealTimeAnalysis.Checked;
            this.seTimeSpan.Enabled = this.chkRealTimeAnalysis.Checked
                && this.chkEnableTimeSpan.Checked;
            this.chkEnabledChangedLinesCount.Enabled = this.chkRealTimeAnalysis.Checked;
            this.seChangedLinesCount.Enabled = this.chkRealTimeAnalysis.Checked
                && this.chkEnabledChangedLinesCount.Checked;
            this.chkAnalyzeOnSolutionOpen.Enabled = this.chkRealTimeAnalysis.Checked;
            this.chkAnalyzeOnFileAddRemove.Enabled = this.chkRealTimeAnalysis.Checked;
            this.chkAnalyzeOnProjectAddRemove.Enabled = this.chkRealTimeAnalysis.Checked;
        }

        /// <summary>
        /// The track bar takes the enum's index rather than its value, and numeric options are cast
        /// to decimal for the spin editors. Enabled states are not touched here, so callers follow
        /// with UpdateEnabledState.
        /// </summary>
        private void OptionsToControls()
        {
            this.chkRealTimeAnalysis.Checked = this.Options.UseRealTimeAnalysis;
            this.uxAnalysisLevelTrackBar.Value =
                EnumUtils.GetEnumValueIndex<DuplicateCodeAnalysisBlockLevel>(
                this.Options.AnalysisLevel);
            this.seTimeSpan.Value = (decimal)this.Options.TimeSpan;
            this.chkEnableTimeSpan.Checked = this.Options.TimeSpanEnabled;
            this.seChangedLinesCount.Value = (decimal)this.Options.ChangedLinesCountChecking;
            this.chkEnabledChangedLinesCount.Checked
                = this.Options.ChangedLinesCountCheckingEnabled;
            this.chkAnalyzeOnSolutionOpen.Checked = this.Options.AnalyzeOnSolutionOpen;
            this.chkAnalyzeOnFileAddRemove.Checked = this.Options.AnalyzeOnFileAddRemove;
            this.chkAnalyzeOnProjectAddRemove.Checked = this.Options.AnalyzeOnProjectAddRemove;
            this.chkDrawLinks.Checked = this.Options.DrawLinks;
            this.chkSortByConsolidationAvailability.Checked = this.Options.SortByConsolidationAvailability;

            this.UpdateControlsOnAnalysisLevelChange();
        }

        /// <summary>
        /// Inverse of OptionsToControls: the track bar index becomes the enum value and the spin
        /// decimals are cast back. This only fills Options and does not save.
        /// </summary>
        private void ControlsToOptions()
        {
            this.Options.UseRealTimeAnalysis = this.chkRealTimeAnalysis.Checked;
            this.Options.AnalysisLevel =
                EnumUtils.GetEnumValueAtIndex<DuplicateCodeAnalysisBlockLevel>(
                this.uxAnalysisLevelTrackBar.Value);
            this.Options.TimeSpan = (double)this.seTimeSpan.Value;
            this.Options.TimeSpanEnabled = this.chkEnableTimeSpan.Checked;
            this.Options.ChangedLinesCountCheckingEnabled =
                this.chkEnabledChangedLinesCount.Checked;
            this.Options.ChangedLinesCountChecking = (int)this.seChangedLinesCount.Value;
            this.Options.AnalyzeOnSolutionOpen = this.chkAnalyzeOnSolutionOpen.Checked;
            this.Options.AnalyzeOnFileAddRemove = this.chkAnalyzeOnFileAddRemove.Checked;
            this.Options.AnalyzeOnProjectAddRemove = this.chkAnalyzeOnProjectAddRemove.Checked;
            this.Options.DrawLinks = this.chkDrawLinks.Checked;
            this.Options.SortByConsolidationAvailability = this.chkSortByConsolidationAvailability.Checked;
        }
        #endregion

        #region CheckedChange handlers

        private void OptDuplicateCode_PreparePage(object sender, OptionsPageStorageEventArgs ea)
        {
            Reload(ea.Storage);
        }

        /// <summary>
        /// Saves to the storage the host supplies, not to the one built by GetStorage.
        /// </summary>
        private void OptDuplicateCode_CommitChanges(object sender, CommitChangesEventArgs ea)
        {
            this.ControlsToOptions();
            this.Options.Save(ea.Storage);
        }

        /// <summary>
        /// Only the cached Options are reset; storage keeps its values until a commit.
        /// </summary>
        private void OptDuplicateCode_RestoreDefaults(object sender, OptionsPageEventArgs ea)
        {
            this.Options.ResetToDefaults();
            this.OptionsToControls();
            this.UpdateEnabledState();
        }

        private void chkRealTimeAnalysis_CheckedChanged(object sender, EventArgs e)
        {
            this.UpdateEnabledState();
        }

        private void chkEnableTimeSpan_CheckedChanged(object sender, EventArgs e)
        {
            this.seTimeSpan.Enabled = this.chkEnableTimeSpan.Checked;
        }

        private void chkEnabledChangedLineCount_CheckedChanged(object sender, EventArgs e)
        {
            this.seChangedLinesCount.Enabled =
                this.chkEnabledChangedLinesCount.Checked;
        }

        /// <summary>
        /// Keeps the level label and the performance warning in step while the track bar is
        /// dragged.
        /// </summary>
        private void uxAnalysisLevelTrackBar_ValueChanged(object sender, EventArgs e)
        {
            this.UpdateControlsOnAnalysisLevelChange();
        }

        #endregion

        /// <summary>
        /// Updates the time-span caption live, so a value of 40 reads "fewer than 40 lines".
        /// </summary>
        private void seChangedLinesCount_ValueChanged(object sender, EventArgs e)
        {
            this.chkEnableTimeSpan.Text = string.Format(STR_MarginChangesFormat,
                this.seChangedLinesCount.Value);
        }

        private void chkDrawLinks_CheckedChanged(object sender, EventArgs e)
        {
            // empty
        }

        #region Component Designer generated code
        /// <summary>
        /// InitializeComponent also hooks up the page-level CommitChanges, PreparePage and
        /// RestoreDefaults handlers.
        /// </summary>
        public OptDuplicateCode()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The designer container is disposed only on an explicit dispose and only if it
            // exists.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The designer sets the limits the options rely on: the time span is 1 to 600 with up to
        /// three digits, and the changed-lines count is 1 to 99 with up to two digits. The track
        /// bar starts at 3, and chkDrawLinks and chkQuickEnable are hidden on the page.
        /// </summary>
        private void InitializeComponent()
        {
            this.chkRealTimeAnalysis = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.uxAnalysisLevelTrackBar = new DevExpress.ZenmeRix.Controls.XtraEditors.TrackBarControl();
            this.lblAnalysisLevel = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.labelControl1 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.labelControl2 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.seTimeSpan = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
            this.lbSpanSec = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.chkEnableTimeSpan = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkEnabledChangedLinesCount = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.labelControl4 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.seChangedLinesCount = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
            this.label1 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.chkAnalyzeOnSolutionOpen = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkAnalyzeOnFileAddRemove = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkAnalyzeOnProjectAddRemove = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.lblPerformanceWarning = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.chkDrawLinks = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkSortByConsolidationAvailability = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkQuickEnable = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.chkRealTimeAnalysis.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.uxAnalysisLevelTrackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.uxAnalysisLevelTrackBar.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.seTimeSpan.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnableTimeSpan.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnabledChangedLinesCount.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.seChangedLinesCount.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkAnalyzeOnSolutionOpen.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkAnalyzeOnFileAddRemove.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkAnalyzeOnProjectAddRemove.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkDrawLinks.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkSortByConsolidationAvailability.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // chkRealTimeAnalysis
            // 
            this.chkRealTimeAnalysis.Location = new System.Drawing.Point(13, 29);
            this.chkRealTimeAnalysis.Margin = new System.Windows.Forms.Padding(2);
            this.chkRealTimeAnalysis.Name = "chkRealTimeAnalysis";
            this.chkRealTimeAnalysis.Properties.Caption = "Analyze code for duplicates in a background thread";
            this.chkRealTimeAnalysis.Size = new System.Drawing.Size(296, 18);
            this.chkRealTimeAnalysis.TabIndex = 1;
            this.chkRealTimeAnalysis.CheckedChanged += new System.EventHandler(this.chkRealTimeAnalysis_CheckedChanged);
            // 
            // uxAnalysisLevelTrackBar
            // 
            this.uxAnalysisLevelTrackBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.uxAnalysisLevelTrackBar.EditValue = 3;
            this.uxAnalysisLevelTrackBar.Location = new System.Drawing.Point(15, 232);
            this.uxAnalysisLevelTrackBar.Name = "uxAnalysisLevelTrackBar";
            this.uxAnalysisLevelTrackBar.Properties.AllowFocused = false;
            this.uxAnalysisLevelTrackBar.Properties.LargeChange = 1;
            this.uxAnalysisLevelTrackBar.Properties.NullText = "trt";
            this.uxAnalysisLevelTrackBar.Size = new System.Drawing.Size(677, 45);
            this.uxAnalysisLevelTrackBar.TabIndex = 2;
            this.uxAnalysisLevelTrackBar.Value = 3;
            this.uxAnalysisLevelTrackBar.ValueChanged += new System.EventHandler(this.uxAnalysisLevelTrackBar_ValueChanged);
            // 
            // lblAnalysisLevel
            // 
            this.lblAnalysisLevel.Location = new System.Drawing.Point(15, 212);
            this.lblAnalysisLevel.Name = "lblAnalysisLevel";
            this.lblAnalysisLevel.Size = new System.Drawing.Size(71, 13);
            this.lblAnalysisLevel.TabIndex = 3;
            this.lblAnalysisLevel.Text = "Analysis Level:";
            // 
            // labelControl1
            // 
            this.labelControl1.Location = new System.Drawing.Point(15, 264);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(98, 13);
            this.labelControl1.TabIndex = 4;
            this.labelControl1.Text = "Small Blocks (slower)";
            // 
            // labelControl2
            // 
            this.labelControl2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelControl2.Location = new System.Drawing.Point(593, 264);
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.Size = new System.Drawing.Size(99, 13);
            this.labelControl2.TabIndex = 5;
            this.labelControl2.Text = "Large Blocks (faster)";
            // 
            // seTimeSpan
            // 
            this.seTimeSpan.EditValue = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.seTimeSpan.Location = new System.Drawing.Point(407, 139);
            this.seTimeSpan.Margin = new System.Windows.Forms.Padding(2);
            this.seTimeSpan.Name = "seTimeSpan";
            this.seTimeSpan.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
            this.seTimeSpan.Properties.DisplayFormat.FormatType = DevExpress.ZenmeRix.Controls.Utils.FormatType.Numeric;
            this.seTimeSpan.Properties.IsFloatValue = false;
            this.seTimeSpan.Properties.Mask.EditMask = "\\d{1,3}";
            this.seTimeSpan.Properties.Mask.MaskType = DevExpress.ZenmeRix.Controls.XtraEditors.Mask.MaskType.RegEx;
            this.seTimeSpan.Properties.MaxValue = new decimal(new int[] {
            600,
            0,
            0,
            0});
            this.seTimeSpan.Properties.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.seTimeSpan.Size = new System.Drawing.Size(56, 20);
            this.seTimeSpan.TabIndex = 7;
            // 
            // lbSpanSec
            // 
            this.lbSpanSec.Location = new System.Drawing.Point(470, 143);
            this.lbSpanSec.Margin = new System.Windows.Forms.Padding(2);
            this.lbSpanSec.Name = "lbSpanSec";
            this.lbSpanSec.Size = new System.Drawing.Size(101, 13);
            this.lbSpanSec.TabIndex = 8;
            this.lbSpanSec.Text = "minutes have passed";
            // 
            // chkEnableTimeSpan
            // 
            this.chkEnableTimeSpan.EditValue = true;
            this.chkEnableTimeSpan.Location = new System.Drawing.Point(33, 140);
            this.chkEnableTimeSpan.Margin = new System.Windows.Forms.Padding(2);
            this.chkEnableTimeSpan.Name = "chkEnableTimeSpan";
            this.chkEnableTimeSpan.Properties.Caption = "After source code changes marginally (fewer than {0} lines), but";
            this.chkEnableTimeSpan.Size = new System.Drawing.Size(357, 18);
            this.chkEnableTimeSpan.TabIndex = 10;
            this.chkEnableTimeSpan.CheckedChanged += new System.EventHandler(this.chkEnableTimeSpan_CheckedChanged);
            // 
            // chkEnabledChangedLinesCount
            // 
            this.chkEnabledChangedLinesCount.EditValue = true;
            this.chkEnabledChangedLinesCount.Location = new System.Drawing.Point(33, 118);
            this.chkEnabledChangedLinesCount.Margin = new System.Windows.Forms.Padding(2);
            this.chkEnabledChangedLinesCount.Name = "chkEnabledChangedLinesCount";
            this.chkEnabledChangedLinesCount.Properties.Caption = "After source code changes substantially, more than";
            this.chkEnabledChangedLinesCount.Size = new System.Drawing.Size(291, 18);
            this.chkEnabledChangedLinesCount.TabIndex = 13;
            this.chkEnabledChangedLinesCount.CheckedChanged += new System.EventHandler(this.chkEnabledChangedLineCount_CheckedChanged);
            // 
            // labelControl4
            // 
            this.labelControl4.Location = new System.Drawing.Point(470, 121);
            this.labelControl4.Margin = new System.Windows.Forms.Padding(2);
            this.labelControl4.Name = "labelControl4";
            this.labelControl4.Size = new System.Drawing.Size(21, 13);
            this.labelControl4.TabIndex = 12;
            this.labelControl4.Text = "lines";
            // 
            // seChangedLinesCount
            // 
            this.seChangedLinesCount.EditValue = new decimal(new int[] {
            25,
            0,
            0,
            0});
            this.seChangedLinesCount.Location = new System.Drawing.Point(407, 117);
            this.seChangedLinesCount.Margin = new System.Windows.Forms.Padding(2);
            this.seChangedLinesCount.Name = "seChangedLinesCount";
            this.seChangedLinesCount.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
            this.seChangedLinesCount.Properties.DisplayFormat.FormatType = DevExpress.ZenmeRix.Controls.Utils.FormatType.Numeric;
            this.seChangedLinesCount.Properties.IsFloatValue = false;
            this.seChangedLinesCount.Properties.Mask.EditMask = "\\d{1,2}";
            this.seChangedLinesCount.Properties.Mask.MaskType = DevExpress.ZenmeRix.Controls.XtraEditors.Mask.MaskType.RegEx;
            this.seChangedLinesCount.Properties.MaxValue = new decimal(new int[] {
            99,
            0,
            0,
            0});
            this.seChangedLinesCount.Properties.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.seChangedLinesCount.Size = new System.Drawing.Size(56, 20);
            this.seChangedLinesCount.TabIndex = 11;
            this.seChangedLinesCount.ValueChanged += new System.EventHandler(this.seChangedLinesCount_ValueChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.label1.Location = new System.Drawing.Point(12, 14);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(0, 13);
            this.label1.TabIndex = 14;
            // 
            // chkAnalyzeOnSolutionOpen
            // 
            this.chkAnalyzeOnSolutionOpen.EditValue = true;
            this.chkAnalyzeOnSolutionOpen.Location = new System.Drawing.Point(33, 52);
            this.chkAnalyzeOnSolutionOpen.Margin = new System.Windows.Forms.Padding(2);
            this.chkAnalyzeOnSolutionOpen.Name = "chkAnalyzeOnSolutionOpen";
            this.chkAnalyzeOnSolutionOpen.Properties.Caption = "When opening a new solution";
            this.chkAnalyzeOnSolutionOpen.Size = new System.Drawing.Size(484, 18);
            this.chkAnalyzeOnSolutionOpen.TabIndex = 15;
            // 
            // chkAnalyzeOnFileAddRemove
            // 
            this.chkAnalyzeOnFileAddRemove.EditValue = true;
            this.chkAnalyzeOnFileAddRemove.Location = new System.Drawing.Point(33, 74);
            this.chkAnalyzeOnFileAddRemove.Margin = new System.Windows.Forms.Padding(2);
            this.chkAnalyzeOnFileAddRemove.Name = "chkAnalyzeOnFileAddRemove";
            this.chkAnalyzeOnFileAddRemove.Properties.Caption = "When source code files are added to or removed from the solution";
            this.chkAnalyzeOnFileAddRemove.Size = new System.Drawing.Size(484, 18);
            this.chkAnalyzeOnFileAddRemove.TabIndex = 16;
            // 
            // chkAnalyzeOnProjectAddRemove
            // 
            this.chkAnalyzeOnProjectAddRemove.EditValue = true;
            this.chkAnalyzeOnProjectAddRemove.Location = new System.Drawing.Point(33, 96);
            this.chkAnalyzeOnProjectAddRemove.Margin = new System.Windows.Forms.Padding(2);
            this.chkAnalyzeOnProjectAddRemove.Name = "chkAnalyzeOnProjectAddRemove";
            this.chkAnalyzeOnProjectAddRemove.Properties.Caption = "When projects are added to or removed from the solution";
            this.chkAnalyzeOnProjectAddRemove.Size = new System.Drawing.Size(484, 18);
            this.chkAnalyzeOnProjectAddRemove.TabIndex = 17;
            // 
            // lblPerformanceWarning
            // 
            this.lblPerformanceWarning.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblPerformanceWarning.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(225)))));
            this.lblPerformanceWarning.Appearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(153)))), ((int)(((byte)(180)))), ((int)(((byte)(209)))));
            this.lblPerformanceWarning.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.lblPerformanceWarning.Appearance.ForeColor = System.Drawing.SystemColors.WindowText;
            this.lblPerformanceWarning.Appearance.Options.UseBackColor = true;
            this.lblPerformanceWarning.Appearance.Options.UseBorderColor = true;
            this.lblPerformanceWarning.Appearance.Options.UseFont = true;
            this.lblPerformanceWarning.Appearance.Options.UseForeColor = true;
            this.lblPerformanceWarning.Appearance.Options.UseTextOptions = true;
            this.lblPerformanceWarning.Appearance.TextOptions.HAlignment = DevExpress.ZenmeRix.Controls.Utils.HorzAlignment.Center;
            this.lblPerformanceWarning.AutoSizeMode = DevExpress.ZenmeRix.Controls.XtraEditors.LabelAutoSizeMode.Vertical;
            this.lblPerformanceWarning.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.Simple;
            this.lblPerformanceWarning.Location = new System.Drawing.Point(15, 293);
            this.lblPerformanceWarning.Name = "lblPerformanceWarning";
            this.lblPerformanceWarning.Size = new System.Drawing.Size(677, 36);
            this.lblPerformanceWarning.TabIndex = 18;
            this.lblPerformanceWarning.Text = "Analysis might require significant CPU power and memory";
            this.lblPerformanceWarning.Visible = false;
            // 
            // chkDrawLinks
            // 
            this.chkDrawLinks.EditValue = true;
            this.chkDrawLinks.Location = new System.Drawing.Point(13, 185);
            this.chkDrawLinks.Margin = new System.Windows.Forms.Padding(2);
            this.chkDrawLinks.Name = "chkDrawLinks";
            this.chkDrawLinks.Properties.Caption = "Draw variable links";
            this.chkDrawLinks.Size = new System.Drawing.Size(296, 18);
            this.chkDrawLinks.TabIndex = 19;
            this.chkDrawLinks.Visible = false;
            this.chkDrawLinks.CheckedChanged += new System.EventHandler(this.chkDrawLinks_CheckedChanged);
            // 
            // chkSortByConsolidationAvailability
            // 
            this.chkSortByConsolidationAvailability.EditValue = true;
            this.chkSortByConsolidationAvailability.Location = new System.Drawing.Point(13, 166);
            this.chkSortByConsolidationAvailability.Margin = new System.Windows.Forms.Padding(2);
            this.chkSortByConsolidationAvailability.Name = "chkSortByConsolidationAvailability";
            this.chkSortByConsolidationAvailability.Properties.Caption = "Sort clusters by consolidation availability";
            this.chkSortByConsolidationAvailability.Size = new System.Drawing.Size(296, 18);
            this.chkSortByConsolidationAvailability.TabIndex = 20;
            // 
            // chkQuickEnable
            // 
            this.chkQuickEnable.AutoSize = true;
            this.chkQuickEnable.Location = new System.Drawing.Point(442, 14);
            this.chkQuickEnable.Name = "chkQuickEnable";
            this.chkQuickEnable.Size = new System.Drawing.Size(250, 17);
            this.chkQuickEnable.TabIndex = 21;
            this.chkQuickEnable.Text = "Analyze duplicate code in a background thread";
            this.chkQuickEnable.Visible = false;
            // 
            // OptDuplicateCode
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.chkQuickEnable);
            this.Controls.Add(this.chkSortByConsolidationAvailability);
            this.Controls.Add(this.chkDrawLinks);
            this.Controls.Add(this.lblPerformanceWarning);
            this.Controls.Add(this.chkAnalyzeOnProjectAddRemove);
            this.Controls.Add(this.chkAnalyzeOnFileAddRemove);
            this.Controls.Add(this.chkAnalyzeOnSolutionOpen);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.chkEnabledChangedLinesCount);
            this.Controls.Add(this.labelControl4);
            this.Controls.Add(this.seChangedLinesCount);
            this.Controls.Add(this.chkEnableTimeSpan);
            this.Controls.Add(this.lbSpanSec);
            this.Controls.Add(this.seTimeSpan);
            this.Controls.Add(this.labelControl2);
            this.Controls.Add(this.labelControl1);
            this.Controls.Add(this.lblAnalysisLevel);
            this.Controls.Add(this.uxAnalysisLevelTrackBar);
            this.Controls.Add(this.chkRealTimeAnalysis);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "OptDuplicateCode";
            this.Size = new System.Drawing.Size(705, 613);
            this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptDuplicateCode_CommitChanges);
            this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptDuplicateCode_PreparePage);
            this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptDuplicateCode_RestoreDefaults);
            ((System.ComponentModel.ISupportInitialize)(this.chkRealTimeAnalysis.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.uxAnalysisLevelTrackBar.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.uxAnalysisLevelTrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.seTimeSpan.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnableTimeSpan.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnabledChangedLinesCount.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.seChangedLinesCount.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkAnalyzeOnSolutionOpen.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkAnalyzeOnFileAddRemove.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkAnalyzeOnProjectAddRemove.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkDrawLinks.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkSortByConsolidationAvailability.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.ComponentModel.IContainer components;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkRealTimeAnalysis;
        private DevExpress.ZenmeRix.Controls.XtraEditors.TrackBarControl uxAnalysisLevelTrackBar;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblAnalysisLevel;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl labelControl1;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl labelControl2;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit seTimeSpan;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lbSpanSec;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkEnableTimeSpan;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkEnabledChangedLinesCount;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl labelControl4;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit seChangedLinesCount;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl label1;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkAnalyzeOnSolutionOpen;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkAnalyzeOnFileAddRemove;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkAnalyzeOnProjectAddRemove;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblPerformanceWarning;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkDrawLinks;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkSortByConsolidationAvailability;
        /// <summary>
        /// Hidden on the page itself; it is used only as the quick-setting visualizer.
        /// </summary>
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkQuickEnable;
        #endregion

        /// <summary>
        /// Gets the AssemblyOptions.Storage created for this options page.
        /// </summary>
        /// <value>The storage.</value>
        public static DecoupledStorage Storage
        {
            // The storage comes from CodeRush.Options instead of being constructed, as GetStorage
            // does.
            get
            {
                return CodeRush.Options.GetStorage(OptDuplicateCode.GetCategory(), OptDuplicateCode.GetPageName());
            }
        }

        /// <summary>
        /// Returns the same value as the static GetCategory, so instance and static lookups agree.
        /// </summary>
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

        /// <summary>
        /// Gets the CRnc full path to this particular options page.
        /// </summary>
        /// <value>The CRnc full path to this options page.</value>
        public static string FullPath
        {
            get
            {
                // With the current values this yields "Editor\Code Analysis\Duplicate Code".
                return OptDuplicateCode.GetCategory() + @"\" + OptDuplicateCode.GetPageName();
            }
        }

        /// <summary>
        /// Shows this options page within CodeRush's Options object.
        /// </summary>
        public static void Show()
        {
            // Opens the host's Options command at this page's path.
            CodeRush.Command.Execute("Options", OptDuplicateCode.FullPath);
        }
    }
}
