/*
 * An options page for the big-hint feature. It loads Enabled, FadeIn and FadeOut flags from
 * decoupled storage into checkboxes and lets the user preview a hint built from the title and text
 * boxes. On commit it writes the flags back to storage and pushes them to the live
 * CodeRush.BigHint settings. Preparing the page reloads storage and snapshots the live fade flags,
 * and cancelling reinitializes the hint manager and puts those snapshots back. The hint tree list
 * and the display-settings panel stay in step through events: picking a node fills the panel, and
 * panel edits are copied back into the list.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Controls.Data;
using RowStyle = System.Windows.Forms.RowStyle;

namespace TelraTia
{
    [UserLevel(UserLevel.NewUser)]
    public class OptBigHints : OptionsPage
    {
        #region Tool Storage Helpers
        static public string GetCategory()
        {
            return "Hinting";
        }

        static public string GetPageName()
        {
            return "Big Hints";
        }

        /// <summary>
        /// Each read asks CodeRush.Options for storage keyed by the same two helpers that back
        /// Category and PageName, so static callers and the page instance reach the same store.
        /// </summary>
        static public DecoupledStorage Storage
        {
            get { return CodeRush.Options.GetStorage(GetCategory(), GetPageName()); }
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

        public OptBigHints()
            : base()
        {
            InitializeComponent();
        }

        // Fields
        private bool _SavedFadeIn;
        private bool _SavedFadeOut;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkEnabled;
        private System.Windows.Forms.FontDialog fntDlg;
        private DevExpress.ZenmeRix.Controls.XtraEditors.GroupControl grpOptions;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnTest;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblActionHintsTreeList;
        private HintsTreeList lstActionHints;
        private HintsDisplaySettings hsSettings;
        private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit teTitle;
        private DevExpress.ZenmeRix.Controls.XtraEditors.MemoEdit meText;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblTitle;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkFadeOut;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkFadeIn;
        private TableLayoutPanel tableLayoutPanel1;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblText;

        // Methods
        private void InitializeComponent()
        {
            this.chkEnabled = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.fntDlg = new System.Windows.Forms.FontDialog();
            this.grpOptions = new DevExpress.ZenmeRix.Controls.XtraEditors.GroupControl();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.meText = new DevExpress.ZenmeRix.Controls.XtraEditors.MemoEdit();
            this.teTitle = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
            this.btnTest = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.chkFadeOut = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkFadeIn = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.lblText = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.lblTitle = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.lblActionHintsTreeList = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.hsSettings = new HintsDisplaySettings();
            this.lstActionHints = new HintsTreeList();
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnabled.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpOptions)).BeginInit();
            this.grpOptions.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.meText.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.teTitle.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkFadeOut.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkFadeIn.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            base.SuspendLayout();
            // 
            // chkEnabled
            // 
            this.chkEnabled.Location = new System.Drawing.Point(4, 0);
            this.chkEnabled.Name = "chkEnabled";
            this.chkEnabled.Properties.Caption = "Enabled";
            this.chkEnabled.Size = new System.Drawing.Size(75, 18);
            this.chkEnabled.TabIndex = 0;
            this.chkEnabled.CheckedChanged += new System.EventHandler(this.chkEnabled_CheckedChanged);
            // 
            // fntDlg
            // 
            this.fntDlg.AllowVerticalFonts = false;
            this.fntDlg.FontMustExist = true;
            // 
            // grpOptions
            // 
            this.grpOptions.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.grpOptions.Controls.Add(this.tableLayoutPanel1);
            this.grpOptions.Location = new System.Drawing.Point(3, 15);
            this.grpOptions.Name = "grpOptions";
            this.grpOptions.Size = new System.Drawing.Size(543, 113);
            this.grpOptions.TabIndex = 1;
            this.grpOptions.Text = "Settings";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 4;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.lblTitle, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.chkFadeOut, 3, 1);
            this.tableLayoutPanel1.Controls.Add(this.chkFadeIn, 3, 0);
            this.tableLayoutPanel1.Controls.Add(this.teTitle, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.lblText, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.meText, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.btnTest, 2, 2);
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(4, 19);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(535, 89);
            this.tableLayoutPanel1.TabIndex = 8;
            // 
            // meText
            // 
            this.meText.Dock = DockStyle.Fill;
            this.meText.EditValue = "Big Hint\r\nSample\r\nText";
            this.meText.Location = new System.Drawing.Point(35, 29);
            this.meText.Name = "meText";
            this.meText.Size = new System.Drawing.Size(184, 57);
            this.meText.TabIndex = 4;
            // 
            // teTitle
            // 
            this.teTitle.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.teTitle.EditValue = "Big Hint Title";
            this.teTitle.Location = new System.Drawing.Point(35, 3);
            this.teTitle.Name = "teTitle";
            this.teTitle.Size = new System.Drawing.Size(184, 20);
            this.teTitle.TabIndex = 3;
            // 
            // btnTest
            // 
            this.btnTest.Dock = DockStyle.Bottom;
            this.btnTest.Location = new System.Drawing.Point(225, 63);
            this.btnTest.Name = "btnTest";
            this.btnTest.Size = new System.Drawing.Size(75, 23);
            this.btnTest.TabIndex = 5;
            this.btnTest.Text = "Test";
            this.btnTest.Click += new System.EventHandler(this.btnTest_Click);
            // 
            // chkFadeOut
            // 
            this.chkFadeOut.Dock = DockStyle.Top;
            this.chkFadeOut.Location = new System.Drawing.Point(306, 29);
            this.chkFadeOut.Name = "chkFadeOut";
            this.chkFadeOut.Properties.Caption = "Fade Out";
            this.tableLayoutPanel1.SetRowSpan(this.chkFadeOut, 2);
            this.chkFadeOut.Size = new System.Drawing.Size(226, 18);
            this.chkFadeOut.TabIndex = 1;
            this.chkFadeOut.Visible = false;
            // 
            // chkFadeIn
            // 
            this.chkFadeIn.Dock = DockStyle.Top;
            this.chkFadeIn.Location = new System.Drawing.Point(306, 3);
            this.chkFadeIn.Name = "chkFadeIn";
            this.chkFadeIn.Properties.Caption = "Fade In";
            this.chkFadeIn.Size = new System.Drawing.Size(226, 18);
            this.chkFadeIn.TabIndex = 0;
            this.chkFadeIn.Visible = false;
            // 
            // lblText
            // 
            this.lblText.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.lblText.Location = new System.Drawing.Point(3, 32);
            this.lblText.Margin = new Padding(3, 6, 3, 3);
            this.lblText.Name = "lblText";
            this.lblText.Size = new System.Drawing.Size(26, 13);
            this.lblText.TabIndex = 7;
            this.lblText.Text = "Text:";
            // 
            // lblTitle
            // 
            this.lblTitle.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.lblTitle.Location = new System.Drawing.Point(5, 8);
            this.lblTitle.Margin = new Padding(3, 8, 3, 3);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(24, 13);
            this.lblTitle.TabIndex = 6;
            this.lblTitle.Text = "Title:";
            // 
            // lblActionHintsTreeList
            // 
            this.lblActionHintsTreeList.Location = new System.Drawing.Point(8, 136);
            this.lblActionHintsTreeList.Name = "lblActionHintsTreeList";
            this.lblActionHintsTreeList.Size = new System.Drawing.Size(45, 13);
            this.lblActionHintsTreeList.TabIndex = 6;
            this.lblActionHintsTreeList.Text = "Big Hints:";
            // 
            // hsSettings
            // 
            this.hsSettings.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) 
            | AnchorStyles.Right)));
            this.hsSettings.Enabled = false;
            this.hsSettings.Location = new System.Drawing.Point(214, 135);
            this.hsSettings.Name = "hsSettings";
            this.hsSettings.Size = new System.Drawing.Size(332, 336);
            this.hsSettings.TabIndex = 6;
            this.hsSettings.DisplayOptionsChanged += new System.EventHandler(this.hsSettings_DisplayOptionsChanged);
            // 
            // lstActionHints
            // 
            this.lstActionHints.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
            | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.lstActionHints.Location = new System.Drawing.Point(8, 155);
            this.lstActionHints.Name = "lstActionHints";
            this.lstActionHints.Size = new System.Drawing.Size(198, 315);
            this.lstActionHints.TabIndex = 5;
            this.lstActionHints.UpdateHintDetails += new UpdateHintDetailsEventHandler(this.lstActionHints_UpdateHintDetails);
            // 
            // OptBigHints
            // 
            base.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            base.Controls.Add(this.hsSettings);
            base.Controls.Add(this.lstActionHints);
            base.Controls.Add(this.grpOptions);
            base.Controls.Add(this.chkEnabled);
            base.Controls.Add(this.lblActionHintsTreeList);
            base.Name = "OptBigHints";
            base.Size = new System.Drawing.Size(552, 477);
            base.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptActionHints_CommitChanges);
            base.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptActionHints_PreparePage);
            base.CancelChanges += new DevExpress.CodeRush.Core.OptionsPage.CancelChangesEventHandler(this.OptActionHints_CancelChanges);
            base.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptActionHints_RestoreDefaults);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnabled.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpOptions)).EndInit();
            this.grpOptions.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.meText.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.teTitle.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkFadeOut.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkFadeIn.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        /// <summary>
        /// Enabled and both fade flags go from the checkboxes to the live core. The fades are then
        /// snapshotted again, so a later cancel falls back to these committed values rather than
        /// older ones.
        /// </summary>
        public void WriteSettingsDirectlyToCore()
        {
            #region Demonstration Code
            CodeRush.BigHint.FadeIn = chkFadeIn.Checked;
            CodeRush.BigHint.FadeOut = chkFadeOut.Checked;
            CodeRush.BigHint.Enabled = chkEnabled.Checked;

            SaveArrowSettings();
            CodeRush.BigHint.SaveHintManagerSettings();
            #endregion
        }

        /// <summary>
        /// Only the fade flags are put back; the core Enabled flag is written only on commit.
        /// </summary>
        private void RestoreArrowSettings()
        {
            CodeRush.BigHint.FadeIn = _SavedFadeIn;
            CodeRush.BigHint.FadeOut = _SavedFadeOut;
        }

        /// <summary>
        /// Snapshots the live fade flags so that cancelling can put them back; this runs when the
        /// page is prepared and on commit, so a cancel restores the values from when the page
        /// opened or from the last commit.
        /// </summary>
        private void SaveArrowSettings()
        {
            _SavedFadeIn = CodeRush.BigHint.FadeIn;
            _SavedFadeOut = CodeRush.BigHint.FadeOut;
        }

        private void btnTest_Click(object sender, EventArgs e)
        {
            int width = 100;
            // The anchor sits width pixels left of the button's top-left corner in screen space.
            // For example, a button at screen (500, 300) gives a hint anchored at (400, 300).
            Point screenCoordinate = btnTest.PointToScreen(new Point(-width, 0));
            MessageHint hint = DevExpress.CodeRush.Core.MessageHint.Create(screenCoordinate, teTitle.Text, meText.Text);
            hint.Width = width;
            #region Hidden Code
            // The preview takes the current checkbox states, so unsaved fade choices can be tried
            // before committing.
            hint.FadeIn = chkFadeIn.Checked;
            hint.FadeOut = chkFadeOut.Checked;
            #endregion
            hint.BestLayout();
            hint.ShowAt(screenCoordinate);
        }

        /// <summary>
        /// Each of the three flags defaults to true when storage has no value. The hint manager is
        /// reinitialized and saved before the tree list loads its hints from it.
        /// </summary>
        private void Reload(DecoupledStorage storage)
        {
            #region Demonstration Code
            chkEnabled.Checked = storage.ReadBoolean("Preferences", "Enabled", true);
            chkFadeIn.Checked = storage.ReadBoolean("Preferences", "FadeIn", true);
            chkFadeOut.Checked = storage.ReadBoolean("Preferences", "FadeOut", true);

            CodeRush.BigHint.InitializeHintManager();
                CodeRush.BigHint.SaveHintManagerSettings();
            lstActionHints.LoadHints(CodeRush.BigHint.HintManager);
            // Hints stored as off raise no CheckedChanged, and loading the hints enables the
            // settings panel, so the page is greyed out here.
            if (!chkEnabled.Checked)
                chkEnabled_CheckedChanged(chkEnabled, EventArgs.Empty);
            #endregion
        }

        /// <summary>
        /// Unlike PreparePage, this reloads without taking a new fade snapshot.
        /// </summary>
        protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea)
        {
            Reload(ea.Storage);
        }

        private void OptActionHints_PreparePage(object sender, OptionsPageStorageEventArgs ea)
        {
            // The snapshot is taken after Reload, so it reflects the core state once the hint
            // manager has been reinitialized.
            Reload(ea.Storage);
            SaveArrowSettings();
        }

        private void OptActionHints_CommitChanges(object sender, OptionsPageStorageEventArgs ea)
        {
            #region Demonstration Code
            // Storage is written before the core is updated, so both hold the same three values
            // when commit finishes.
            ea.Storage.WriteBoolean("Preferences", "Enabled", chkEnabled.Checked);
            ea.Storage.WriteBoolean("Preferences", "FadeIn", chkFadeIn.Checked);
            ea.Storage.WriteBoolean("Preferences", "FadeOut", chkFadeOut.Checked);

            WriteSettingsDirectlyToCore();
                #endregion
        }

        private void OptActionHints_CancelChanges(object sender, OptionsPageStorageEventArgs ea)
        {
            #region Demonstration Code
            // Storage is left untouched here; only the hint manager and the two fade flags are
            // reset.
            CodeRush.BigHint.InitializeHintManager();
            RestoreArrowSettings();
            #endregion
        }

        private void OptActionHints_RestoreDefaults(object sender, OptionsPageEventArgs ea)
        {
            chkEnabled.Checked = true;
            chkFadeIn.Checked = true;
            chkFadeOut.Checked = true;

            // This mirrors the part of chkEnabled_CheckedChanged that affects the settings group,
            // for the case where the box was already checked and raises no change event.
            grpOptions.Enabled = chkEnabled.Checked;
        }

        /// <summary>
        /// This can only turn the panel on; with an empty tree it leaves the current state alone.
        /// </summary>
        private void EnableDisplayOptions()
        {
            if (lstActionHints.TreeList.Nodes.Count > 0)
            {
                hsSettings.Enabled = true;
            }
        }

        private void lstActionHints_UpdateHintDetails(object sender, TreeListNode node)
        {
            // The panel is filled from the selected node first, then enabled if the tree has any
            // nodes.
            hsSettings.UpdateHintDetails(lstActionHints, node);
            EnableDisplayOptions();
        }

        private void hsSettings_DisplayOptionsChanged(object sender, EventArgs e)
        {
            // Edits made in the panel are copied back into the tree list's hint data.
            hsSettings.TransferControlsToHintStats(lstActionHints);
        }

        private void chkEnabled_CheckedChanged(object sender, System.EventArgs e)
        {
            bool enabled = chkEnabled.Checked;
            grpOptions.Enabled = enabled;
            lstActionHints.Enabled = enabled;
            // The panel needs hints as well as the enabled flag: checked with zero nodes keeps it
            // disabled.
            hsSettings.Enabled = enabled && lstActionHints.TreeList.Nodes.Count > 0;
        }
    }
}
