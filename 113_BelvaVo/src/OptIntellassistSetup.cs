/*
 * Edits the stored Intellassist settings through a CodeRush options page and a one-checkbox quick
 * setting. When the page is prepared or its options change, Reload loads the lazily created
 * settings object and UpdateUI copies it into the controls. UpdateUI then calls EnablePage to
 * refresh which controls are usable. On commit, UpdateSettings copies the controls back and the
 * settings are stored. The quick-setting handlers do not use the page's cached settings: each
 * loads its own new IntellassistSettings instance and touches only its Enabled value.
 */
using DevExpress.ZenmeRix.Controls.XtraEditors;
using System;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Extensions;
using DevExpress.CodeRush.UserControls;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.CodeRush.PlugInCore;
using Color = System.Drawing.Color;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;

namespace BelvaVo
{
    [UserLevel(UserLevel.Advanced), QuickSettingsSupported()]
    public class OptIntellassistSetup : OptionsPage
    {
        /// <summary>
        /// Working copy shared by Reload, UpdateUI, UpdateSettings and the commit and restore
        /// handlers; it is created only on first access through the Settings property.
        /// </summary>
        private IntellassistSettings _Settings;
        private CheckEdit chkDeactivateByTime;
        private CheckEdit chkDeactivateOnIgnore;
        private SpinEdit spnActivateInterval;
        private SpinEdit spnDeactivateInterval;
        private SpinEdit spnDeactivateIgnoreCount;
        private CheckEdit chkSortOrderAlpha;
        private CheckEdit chkSortOrderLength;
        private CheckEdit chkSortRecentFirst;
        private CheckEdit chkExactMatchesOnly;
        private LabelControl lblHighlightCaseMismatchedLetters;
        private ColorSwatch clrInexactMatchHighlightColor;
        private CheckEdit chkExactMatchesOnlyWhenUppercaseCharsExist;
        private LabelControl lblActivate;
        private LabelControl lblActivateInstructions;
        private LabelControl lblIdleTime;
        private LabelControl lblDeactivate;
        private LabelControl lblMilliseconds;
        private LabelControl lblTimesInARow;
        private LabelControl lblCaseSensitivity;
        private LabelControl lblSuggestionOrder;
        private CheckEdit cbEnabled;
        private CheckEdit chkQuickEnable;

        /// <summary>
        /// The same category and page-name pair feeds the Category and PageName overrides and the
        /// Storage lookup, so changing either string changes where the options are stored.
        /// </summary>
        public static string GetCategory()
        {
            return @"Editor\Auto Complete\Intellassist";
        }

        public static string GetPageName()
        {
            return @"Setup";
        }

        public static DecoupledStorage Storage
        {
            get
            {
                return CodeRush.Options.GetStorage(GetCategory(), GetPageName());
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

        /// <summary>
        /// InitializeComponent must run first because the quick-setting provider takes
        /// chkQuickEnable as its visualizer.
        /// </summary>
        public OptIntellassistSetup()
        {
            InitializeComponent();
            InitializeQuickSettingProvider();
        }

        /// <summary>
        /// The two sort checkboxes share RadioGroupIndex 1, so checking one clears the other. The
        /// spin editors hold whole numbers ("n0" mask, IsFloatValue false), and only the two
        /// interval editors step by 10. The page-level Commit, Prepare and Restore handlers are
        /// also attached here.
        /// </summary>
        private void InitializeComponent()
        {
            this.cbEnabled = new CheckEdit();
            this.lblActivate = new LabelControl();
            this.lblActivateInstructions = new LabelControl();
            this.lblIdleTime = new LabelControl();
            this.lblDeactivate = new LabelControl();
            this.chkDeactivateByTime = new CheckEdit();
            this.lblMilliseconds = new LabelControl();
            this.lblTimesInARow = new LabelControl();
            this.chkDeactivateOnIgnore = new CheckEdit();
            this.spnActivateInterval = new SpinEdit();
            this.spnDeactivateInterval = new SpinEdit();
            this.spnDeactivateIgnoreCount = new SpinEdit();
            this.lblCaseSensitivity = new LabelControl();
            this.chkSortOrderAlpha = new CheckEdit();
            this.chkSortOrderLength = new CheckEdit();
            this.chkSortRecentFirst = new CheckEdit();
            this.chkExactMatchesOnly = new CheckEdit();
            this.lblHighlightCaseMismatchedLetters = new LabelControl();
            this.clrInexactMatchHighlightColor = new ColorSwatch();
            this.chkExactMatchesOnlyWhenUppercaseCharsExist = new CheckEdit();
            this.lblSuggestionOrder = new LabelControl();
            this.chkQuickEnable = new CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.cbEnabled.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkDeactivateByTime.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkDeactivateOnIgnore.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spnActivateInterval.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spnDeactivateInterval.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spnDeactivateIgnoreCount.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkSortOrderAlpha.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkSortOrderLength.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkSortRecentFirst.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkExactMatchesOnly.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.clrInexactMatchHighlightColor.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkExactMatchesOnlyWhenUppercaseCharsExist.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // cbEnabled
            // 
            this.cbEnabled.Location = new System.Drawing.Point(8, 8);
            this.cbEnabled.Name = "cbEnabled";
            this.cbEnabled.Properties.Caption = "Enabled";
            this.cbEnabled.Size = new System.Drawing.Size(88, 18);
            this.cbEnabled.TabIndex = 0;
            this.cbEnabled.CheckedChanged += new System.EventHandler(this.cbEnabled_CheckedChanged);
            // 
            // lblActivate
            // 
            this.lblActivate.AutoSize = true;
            this.lblActivate.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblActivate.Location = new System.Drawing.Point(8, 36);
            this.lblActivate.Name = "lblActivate";
            this.lblActivate.Size = new System.Drawing.Size(38, 13);
            this.lblActivate.TabIndex = 1;
            this.lblActivate.Text = "Show";
            // 
            // lblActivateInstructions
            // 
            this.lblActivateInstructions.Location = new System.Drawing.Point(16, 56);
            this.lblActivateInstructions.Name = "lblActivateInstructions";
            this.lblActivateInstructions.Size = new System.Drawing.Size(440, 32);
            this.lblActivateInstructions.TabIndex = 2;
            this.lblActivateInstructions.Text = "Specify the amount of idle time (in milliseconds) that should pass before suggest" +
                "ions are automatically offered:";
            // 
            // lblIdleTime
            // 
            this.lblIdleTime.AutoSize = true;
            this.lblIdleTime.Location = new System.Drawing.Point(24, 92);
            this.lblIdleTime.Name = "lblIdleTime";
            this.lblIdleTime.Size = new System.Drawing.Size(54, 13);
            this.lblIdleTime.TabIndex = 3;
            this.lblIdleTime.Text = "&Idle Time:";
            // 
            // lblDeactivate
            // 
            this.lblDeactivate.AutoSize = true;
            this.lblDeactivate.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDeactivate.Location = new System.Drawing.Point(8, 120);
            this.lblDeactivate.Name = "lblDeactivate";
            this.lblDeactivate.Size = new System.Drawing.Size(33, 13);
            this.lblDeactivate.TabIndex = 5;
            this.lblDeactivate.Text = "Hide";
            // 
            // chkDeactivateByTime
            // 
            this.chkDeactivateByTime.Location = new System.Drawing.Point(20, 140);
            this.chkDeactivateByTime.Name = "chkDeactivateByTime";
            this.chkDeactivateByTime.Properties.Caption = "After idle time passes:";
            this.chkDeactivateByTime.Size = new System.Drawing.Size(304, 18);
            this.chkDeactivateByTime.TabIndex = 6;
            // 
            // lblMilliseconds
            // 
            this.lblMilliseconds.AutoSize = true;
            this.lblMilliseconds.Location = new System.Drawing.Point(376, 144);
            this.lblMilliseconds.Name = "lblMilliseconds";
            this.lblMilliseconds.Size = new System.Drawing.Size(66, 13);
            this.lblMilliseconds.TabIndex = 8;
            this.lblMilliseconds.Text = "milliseconds.";
            // 
            // lblTimesInARow
            // 
            this.lblTimesInARow.AutoSize = true;
            this.lblTimesInARow.Location = new System.Drawing.Point(348, 168);
            this.lblTimesInARow.Name = "lblTimesInARow";
            this.lblTimesInARow.Size = new System.Drawing.Size(77, 13);
            this.lblTimesInARow.TabIndex = 11;
            this.lblTimesInARow.Text = "times in a row.";
            // 
            // chkDeactivateOnIgnore
            // 
            this.chkDeactivateOnIgnore.Location = new System.Drawing.Point(20, 164);
            this.chkDeactivateOnIgnore.Name = "chkDeactivateOnIgnore";
            this.chkDeactivateOnIgnore.Properties.Caption = "When a suggestion is repeatedly ignored:";
            this.chkDeactivateOnIgnore.Size = new System.Drawing.Size(304, 18);
            this.chkDeactivateOnIgnore.TabIndex = 9;
            // 
            // spnActivateInterval
            // 
            this.spnActivateInterval.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            this.spnActivateInterval.Location = new System.Drawing.Point(128, 91);
            this.spnActivateInterval.Name = "spnActivateInterval";
            this.spnActivateInterval.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
            this.spnActivateInterval.Properties.DisplayFormat.FormatString = "n0";
            this.spnActivateInterval.Properties.DisplayFormat.FormatType = DevExpress.ZenmeRix.Controls.Utils.FormatType.Numeric;
            this.spnActivateInterval.Properties.Increment = new decimal(new int[] { 10, 0, 0, 0 });
            this.spnActivateInterval.Properties.IsFloatValue = false;
            this.spnActivateInterval.Properties.Mask.EditMask = "n0";
            this.spnActivateInterval.Size = new System.Drawing.Size(75, 20);
            this.spnActivateInterval.TabIndex = 4;
            // 
            // spnDeactivateInterval
            // 
            this.spnDeactivateInterval.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            this.spnDeactivateInterval.Location = new System.Drawing.Point(296, 140);
            this.spnDeactivateInterval.Name = "spnDeactivateInterval";
            this.spnDeactivateInterval.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
            this.spnDeactivateInterval.Properties.DisplayFormat.FormatString = "n0";
            this.spnDeactivateInterval.Properties.DisplayFormat.FormatType = DevExpress.ZenmeRix.Controls.Utils.FormatType.Numeric;
            this.spnDeactivateInterval.Properties.Increment = new decimal(new int[] { 10, 0, 0, 0 });
            this.spnDeactivateInterval.Properties.IsFloatValue = false;
            this.spnDeactivateInterval.Properties.Mask.EditMask = "n0";
            this.spnDeactivateInterval.Size = new System.Drawing.Size(75, 20);
            this.spnDeactivateInterval.TabIndex = 7;
            // 
            // spnDeactivateIgnoreCount
            // 
            this.spnDeactivateIgnoreCount.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            this.spnDeactivateIgnoreCount.Location = new System.Drawing.Point(296, 164);
            this.spnDeactivateIgnoreCount.Name = "spnDeactivateIgnoreCount";
            this.spnDeactivateIgnoreCount.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
            this.spnDeactivateIgnoreCount.Properties.DisplayFormat.FormatString = "n0";
            this.spnDeactivateIgnoreCount.Properties.DisplayFormat.FormatType = DevExpress.ZenmeRix.Controls.Utils.FormatType.Numeric;
            this.spnDeactivateIgnoreCount.Properties.IsFloatValue = false;
            this.spnDeactivateIgnoreCount.Properties.Mask.EditMask = "n0";
            this.spnDeactivateIgnoreCount.Size = new System.Drawing.Size(48, 20);
            this.spnDeactivateIgnoreCount.TabIndex = 10;
            // 
            // lblCaseSensitivity
            // 
            this.lblCaseSensitivity.AutoSize = true;
            this.lblCaseSensitivity.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCaseSensitivity.Location = new System.Drawing.Point(8, 200);
            this.lblCaseSensitivity.Name = "lblCaseSensitivity";
            this.lblCaseSensitivity.Size = new System.Drawing.Size(97, 13);
            this.lblCaseSensitivity.TabIndex = 12;
            this.lblCaseSensitivity.Text = "Case Sensitivity";
            // 
            // chkSortOrderAlpha
            // 
            this.chkSortOrderAlpha.Location = new System.Drawing.Point(20, 320);
            this.chkSortOrderAlpha.Name = "chkSortOrderAlpha";
            this.chkSortOrderAlpha.Properties.Caption = "Sort alphabetically";
            this.chkSortOrderAlpha.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
            this.chkSortOrderAlpha.Properties.RadioGroupIndex = 1;
            this.chkSortOrderAlpha.Size = new System.Drawing.Size(292, 18);
            this.chkSortOrderAlpha.TabIndex = 18;
            this.chkSortOrderAlpha.TabStop = false;
            // 
            // chkSortOrderLength
            // 
            this.chkSortOrderLength.Location = new System.Drawing.Point(20, 340);
            this.chkSortOrderLength.Name = "chkSortOrderLength";
            this.chkSortOrderLength.Properties.Caption = "Sort by suggestion length";
            this.chkSortOrderLength.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
            this.chkSortOrderLength.Properties.RadioGroupIndex = 1;
            this.chkSortOrderLength.Size = new System.Drawing.Size(320, 18);
            this.chkSortOrderLength.TabIndex = 19;
            this.chkSortOrderLength.TabStop = false;
            // 
            // chkSortRecentFirst
            // 
            this.chkSortRecentFirst.Location = new System.Drawing.Point(20, 364);
            this.chkSortRecentFirst.Name = "chkSortRecentFirst";
            this.chkSortRecentFirst.Properties.Caption = "Offer recently-accepted suggestions first.";
            this.chkSortRecentFirst.Size = new System.Drawing.Size(372, 18);
            this.chkSortRecentFirst.TabIndex = 20;
            // 
            // chkExactMatchesOnly
            // 
            this.chkExactMatchesOnly.Location = new System.Drawing.Point(20, 220);
            this.chkExactMatchesOnly.Name = "chkExactMatchesOnly";
            this.chkExactMatchesOnly.Properties.Caption = "Suggest only exact matches (case sensitive)";
            this.chkExactMatchesOnly.Size = new System.Drawing.Size(338, 18);
            this.chkExactMatchesOnly.TabIndex = 13;
            this.chkExactMatchesOnly.CheckedChanged += new System.EventHandler(this.chkExactMatchesOnly_CheckedChanged);
            // 
            // lblHighlightCaseMismatchedLetters
            // 
            this.lblHighlightCaseMismatchedLetters.Location = new System.Drawing.Point(36, 248);
            this.lblHighlightCaseMismatchedLetters.Name = "lblHighlightCaseMismatchedLetters";
            this.lblHighlightCaseMismatchedLetters.Size = new System.Drawing.Size(361, 23);
            this.lblHighlightCaseMismatchedLetters.TabIndex = 14;
            this.lblHighlightCaseMismatchedLetters.Text = "Highlight letters which don\'t match case with this color:";
            // 
            // clrInexactMatchHighlightColor
            // 
            this.clrInexactMatchHighlightColor.Color = System.Drawing.Color.Red;
            this.clrInexactMatchHighlightColor.Cursor = System.Windows.Forms.Cursors.Hand;
            this.clrInexactMatchHighlightColor.DropDownOnMouseHover = false;
            this.clrInexactMatchHighlightColor.EditValue = "colorSwatch1";
            this.clrInexactMatchHighlightColor.InternalCloseOnLostFocus = true;
            this.clrInexactMatchHighlightColor.InternalCloseOnOuterMouseClick = true;
            this.clrInexactMatchHighlightColor.Location = new System.Drawing.Point(379, 244);
            this.clrInexactMatchHighlightColor.Name = "clrInexactMatchHighlightColor";
            this.clrInexactMatchHighlightColor.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.clrInexactMatchHighlightColor.Properties.PopupSizeable = false;
            this.clrInexactMatchHighlightColor.Properties.ShowPopupCloseButton = false;
            this.clrInexactMatchHighlightColor.ShowColorName = false;
            this.clrInexactMatchHighlightColor.Size = new System.Drawing.Size(123, 20);
            this.clrInexactMatchHighlightColor.TabIndex = 15;
            this.clrInexactMatchHighlightColor.ToolTip = null;
            // 
            // chkExactMatchesOnlyWhenUppercaseCharsExist
            // 
            this.chkExactMatchesOnlyWhenUppercaseCharsExist.Location = new System.Drawing.Point(36, 268);
            this.chkExactMatchesOnlyWhenUppercaseCharsExist.Name = "chkExactMatchesOnlyWhenUppercaseCharsExist";
            this.chkExactMatchesOnlyWhenUppercaseCharsExist.Properties.Caption = "Suggest only exact matches when code I type contains uppercase characters";
            this.chkExactMatchesOnlyWhenUppercaseCharsExist.Size = new System.Drawing.Size(535, 18);
            this.chkExactMatchesOnlyWhenUppercaseCharsExist.TabIndex = 16;
            // 
            // lblSuggestionOrder
            // 
            this.lblSuggestionOrder.AutoSize = true;
            this.lblSuggestionOrder.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSuggestionOrder.Location = new System.Drawing.Point(8, 300);
            this.lblSuggestionOrder.Name = "lblSuggestionOrder";
            this.lblSuggestionOrder.Size = new System.Drawing.Size(105, 13);
            this.lblSuggestionOrder.TabIndex = 17;
            this.lblSuggestionOrder.Text = "Suggestion Order";
            // 
            // chkQuickEnable
            // 
            this.chkQuickEnable.AutoSize = true;
            this.chkQuickEnable.Location = new System.Drawing.Point(307, 404);
            this.chkQuickEnable.Name = "chkQuickEnable";
            this.chkQuickEnable.Size = new System.Drawing.Size(78, 17);
            this.chkQuickEnable.TabIndex = 21;
            this.chkQuickEnable.Text = "IntellAssist";
            this.chkQuickEnable.Visible = false;
            // 
            // OptIntellassistSetup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.chkQuickEnable);
            this.Controls.Add(this.lblSuggestionOrder);
            this.Controls.Add(this.chkExactMatchesOnlyWhenUppercaseCharsExist);
            this.Controls.Add(this.clrInexactMatchHighlightColor);
            this.Controls.Add(this.chkExactMatchesOnly);
            this.Controls.Add(this.chkSortRecentFirst);
            this.Controls.Add(this.chkSortOrderLength);
            this.Controls.Add(this.chkSortOrderAlpha);
            this.Controls.Add(this.lblCaseSensitivity);
            this.Controls.Add(this.spnDeactivateIgnoreCount);
            this.Controls.Add(this.spnDeactivateInterval);
            this.Controls.Add(this.spnActivateInterval);
            this.Controls.Add(this.lblTimesInARow);
            this.Controls.Add(this.chkDeactivateOnIgnore);
            this.Controls.Add(this.lblMilliseconds);
            this.Controls.Add(this.chkDeactivateByTime);
            this.Controls.Add(this.lblDeactivate);
            this.Controls.Add(this.lblIdleTime);
            this.Controls.Add(this.lblActivateInstructions);
            this.Controls.Add(this.lblActivate);
            this.Controls.Add(this.cbEnabled);
            this.Controls.Add(this.lblHighlightCaseMismatchedLetters);
            this.Name = "OptIntellassistSetup";
            this.Size = new System.Drawing.Size(508, 480);
            this.Title = "Intellassist Setup";
            this.CommitChanges += new OptionsPage.CommitChangesEventHandler(this.OptIntellassistSetup_CommitChanges);
            this.PreparePage += new OptionsPage.PreparePageEventHandler(this.OptIntellassistSetup_PreparePage);
            this.RestoreDefaults += new OptionsPage.RestoreDefaultsEventHandler(this.OptIntellassistSetup_RestoreDefaults);
            ((System.ComponentModel.ISupportInitialize)(this.cbEnabled.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkDeactivateByTime.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkDeactivateOnIgnore.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spnActivateInterval.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spnDeactivateInterval.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spnDeactivateIgnoreCount.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkSortOrderAlpha.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkSortOrderLength.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkSortRecentFirst.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkExactMatchesOnly.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.clrInexactMatchHighlightColor.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkExactMatchesOnlyWhenUppercaseCharsExist.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// The hidden chkQuickEnable is handed to the provider as the control that shows the single
        /// Enabled flag.
        /// </summary>
        private void InitializeQuickSettingProvider()
        {
            this.QuickSettingProvider = new OptionsPageQuickSettingProvider();
            this.QuickSettingProvider.SettingVisualizer = this.chkQuickEnable;
            this.QuickSettingProvider.PrepareControls += new EventHandler(ehPrepareQuickSettingControls);
            this.QuickSettingProvider.CommitChanges += new OptionsPageQuickSettingProvider.CommitChangesEventHandler(ehQuickSettingProviderCommitChanges);
            this.QuickSettingProvider.RestoreDefaults += new OptionsPageQuickSettingProvider.RestoreDefaultsEventHandler(ehQuickSettingProviderRestoreDefaults);
            this.QuickSettingProvider.Category = "Auto complete";
            this.QuickSettingProvider.Index = 2;
        }

        /// <summary>
        /// Only the checkbox is changed here; nothing is stored until the quick setting is
        /// committed.
        /// </summary>
        private void ehQuickSettingProviderRestoreDefaults(object sender, QuickSettingProviderRestoreDefaultsEventArgs args)
        {
            // If the visualizer is not a CheckEdit, the handler does nothing.
            CheckEdit enabled = GetQuickSettingEnabledCheckBox(args.Visualizer);
            if (enabled == null)
                return;
            IntellassistSettings settings = new IntellassistSettings();
            settings.Load();
            settings.SetToDefaults();
            enabled.Checked = settings.Enabled;
        }

        private CheckEdit GetQuickSettingEnabledCheckBox(Control rootControl)
        {
            return rootControl as CheckEdit;
        }

        /// <summary>
        /// Stores only the Enabled flag, then asks CodeRush to reload this page's options so an
        /// open page shows the new value.
        /// </summary>
        private void ehQuickSettingProviderCommitChanges(object sender, QuickSettingProviderCommitChangesEventArgs args)
        {
            CheckEdit enabled = GetQuickSettingEnabledCheckBox(args.Visualizer);
            if (enabled == null)
                return;
            bool value = enabled.Checked;
            IntellassistSettings settings = new IntellassistSettings();
            // Loading first means Store writes back the other stored values unchanged instead of
            // those of a freshly constructed instance.
            settings.Load();
            settings.Enabled = value;
            settings.Store();
            CodeRush.Options.Reload(this.FullName);
        }

        /// <summary>
        /// Writes to the chkQuickEnable field directly rather than to a visualizer taken from the
        /// event arguments.
        /// </summary>
        private void ehPrepareQuickSettingControls(object sender, EventArgs e)
        {
            IntellassistSettings settings = new IntellassistSettings();
            settings.Load();
            chkQuickEnable.Checked = settings.Enabled;
        }

        private void chkExactMatchesOnly_CheckedChanged(object sender, EventArgs e)
        {
            EnableCaseInsensitiveOptions();
        }

        private void cbEnabled_CheckedChanged(object sender, EventArgs e)
        {
            EnablePage();
        }

        /// <summary>
        /// UpdateSettings must come before Store, or the values last loaded would be saved instead
        /// of the user's edits.
        /// </summary>
        private void OptIntellassistSetup_CommitChanges(object sender, OptionsPageStorageEventArgs e)
        {
            UpdateSettings();
            Settings.Store();
        }

        private void OptIntellassistSetup_PreparePage(object sender, OptionsPageStorageEventArgs e)
        {
            Reload();
        }

        /// <summary>
        /// The defaults are only applied to the cached copy and shown; they are stored only if the
        /// page is later committed.
        /// </summary>
        private void OptIntellassistSetup_RestoreDefaults(object sender, OptionsPageEventArgs e)
        {
            Settings.SetToDefaults();
            UpdateUI();
        }

        /// <summary>
        /// The highlight label, color swatch and uppercase-only checkbox are usable only when the
        /// page is enabled and exact matching is off. For example, with Enabled checked and exact
        /// matching checked, all three are disabled. Both checkboxes feed this rule, so both paths
        /// call this method.
        /// </summary>
        private void EnableCaseInsensitiveOptions()
        {
            this.lblHighlightCaseMismatchedLetters.Enabled = this.chkExactMatchesOnly.Checked == false && this.cbEnabled.Checked;
            this.clrInexactMatchHighlightColor.Enabled = this.lblHighlightCaseMismatchedLetters.Enabled;
            this.chkExactMatchesOnlyWhenUppercaseCharsExist.Enabled = this.lblHighlightCaseMismatchedLetters.Enabled;
        }

        /// <summary>
        /// Switches every setting control except cbEnabled, the hidden quick checkbox and the three
        /// case options, which are left to EnableCaseInsensitiveOptions so they also follow the
        /// exact-match checkbox.
        /// </summary>
        private void EnablePage()
        {
            bool Enabled = this.cbEnabled.Checked;
            this.chkDeactivateByTime.Enabled = Enabled;
            this.chkDeactivateOnIgnore.Enabled = Enabled;
            this.spnActivateInterval.Enabled = Enabled;
            this.spnDeactivateInterval.Enabled = Enabled;
            this.spnDeactivateIgnoreCount.Enabled = Enabled;
            this.chkSortOrderAlpha.Enabled = Enabled;
            this.chkSortOrderLength.Enabled = Enabled;
            this.chkSortRecentFirst.Enabled = Enabled;
            this.chkExactMatchesOnly.Enabled = Enabled;
            this.lblActivate.Enabled = Enabled;
            this.lblActivateInstructions.Enabled = Enabled;
            this.lblIdleTime.Enabled = Enabled;
            this.lblDeactivate.Enabled = Enabled;
            this.lblMilliseconds.Enabled = Enabled;
            this.lblTimesInARow.Enabled = Enabled;
            this.lblCaseSensitivity.Enabled = Enabled;
            this.lblSuggestionOrder.Enabled = Enabled;
            EnableCaseInsensitiveOptions();
        }

        /// <summary>
        /// The (int) casts drop any fractional part of the spin values.
        /// </summary>
        private void UpdateSettings()
        {
            Settings.Enabled = this.cbEnabled.Checked;
            Settings.ActivateInterval = (int)(this.spnActivateInterval.Value);
            Settings.DeactivateByTime = this.chkDeactivateByTime.Checked;
            Settings.DeactivateInterval = (int)(this.spnDeactivateInterval.Value);
            Settings.DeactivateOnIgnore = this.chkDeactivateOnIgnore.Checked;
            Settings.DeactivateIgnoreCount = (int)(this.spnDeactivateIgnoreCount.Value);
            Settings.ExactMatchesOnly = this.chkExactMatchesOnly.Checked;
            Settings.ExactMatchesOnlyWhenUppercaseCharsExist = this.chkExactMatchesOnlyWhenUppercaseCharsExist.Checked;
            Settings.InexactMatchHighlightColor = this.clrInexactMatchHighlightColor.Color;
            // Any state other than the alphabetical radio being checked counts as Length,
            // including neither radio being checked.
            if (this.chkSortOrderAlpha.Checked == true)
                Settings.SortOrder = IntellassistOrder.Alpha;
            else
                Settings.SortOrder = IntellassistOrder.Length;
            Settings.SortRecentFirst = this.chkSortRecentFirst.Checked;
        }

        /// <summary>
        /// Setting Checked can raise the handlers while other controls still hold old values, so
        /// the closing EnablePage call brings all enabled states in line with the loaded settings.
        /// </summary>
        private void UpdateUI()
        {
            this.cbEnabled.Checked = Settings.Enabled;
            this.spnActivateInterval.Value = (decimal)(Settings.ActivateInterval);
            this.chkDeactivateByTime.Checked = Settings.DeactivateByTime;
            this.spnDeactivateInterval.Value = (decimal)(Settings.DeactivateInterval);
            this.chkDeactivateOnIgnore.Checked = Settings.DeactivateOnIgnore;
            this.spnDeactivateIgnoreCount.Value = (decimal)(Settings.DeactivateIgnoreCount);
            this.chkExactMatchesOnly.Checked = Settings.ExactMatchesOnly;
            this.chkExactMatchesOnlyWhenUppercaseCharsExist.Checked = Settings.ExactMatchesOnlyWhenUppercaseCharsExist;
            this.clrInexactMatchHighlightColor.Color = Settings.InexactMatchHighlightColor;
            // Only Alpha and Length are handled; any other value leaves both radios as they were.
            switch (Settings.SortOrder)
            {
                case IntellassistOrder.Alpha:
                    this.chkSortOrderAlpha.Checked = true;
                    break;
                case IntellassistOrder.Length:
                    this.chkSortOrderLength.Checked = true;
                    break;
            }
            this.chkSortRecentFirst.Checked = Settings.SortRecentFirst;
            EnablePage();
        }

        private void Reload()
        {
            Settings.Load();
            UpdateUI();
        }

        /// <summary>
        /// Reloads from storage, so any unsaved edits on the page are replaced.
        /// </summary>
        protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea)
        {
            Reload();
        }

        /// <summary>
        /// Lazily created on first use so that every caller shares one instance.
        /// </summary>
        private IntellassistSettings Settings
        {
            get
            {
                if (_Settings == null)
                    _Settings = new IntellassistSettings();
                return _Settings;
            }
        }
    }
}
