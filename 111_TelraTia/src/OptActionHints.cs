/*
 * Shows and edits the action-hint options: it reads the saved preferences into the editors, lets
 * the user preview them with a sample arrow, and on commit writes them back to storage and to the
 * live hint manager. PreparePage and HandleOptionsChanged both go through Reload. Reload fills the
 * editors, snapshots Arrow's static display settings and loads the hint list. The Test button
 * changes those Arrow statics and CancelChanges puts the snapshot back. So Test does nothing until
 * Reload has taken the snapshot.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Controls.Data;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;

namespace TelraTia {
	[UserLevel(UserLevel.Advanced)]
	public class OptActionHints : OptionsPage {
		public static string GetCategory() {
			return "Hinting";
		}

		public static string GetPageName() {
			return "Action Hints";
		}

		/// <summary>
		/// Each read fetches the storage for this page's category and page name; nothing is cached.
		/// </summary>
		public static DecoupledStorage Storage {
			get { return CodeRush.Options.GetStorage(GetCategory(), GetPageName()); }
		}

		public override string Category {
			get { return GetCategory(); }
		}

		public override string PageName {
			get { return GetPageName(); }
		}

		/// <summary>
		/// Guards btnTest_Click so Arrow's statics are never overwritten before a snapshot exists;
		/// otherwise Cancel would restore the uninitialized false/zero fields.
		/// </summary>
		bool _SavedOriginalSettings = false;
		bool _SavedFadeIn;
		bool _SavedFadeOut;
		int	 _SavedStayUpTime;
		int  _SavedDefaultOpacity;
		/// <summary>
		/// The font list is built lazily on the first drop-down, not when the page opens.
		/// </summary>
		bool _NeedToLoadFonts = true;

		private CheckEdit chkEnabled;
		private CheckEdit chkFadeIn;
		private LabelControl lblOpacity;
		private LabelControl lblFontName;
		private LabelControl lblFontSize;
		private FontDialog fntDlg;
		private ComboBoxEdit cmbFontName;
		private GroupControl grpOptions;
		private SpinEdit edtFontSize;
		private SpinEdit edtOpacity;
		private LabelControl lblDisplayTime;
		private SpinEdit edtDisplayTime;
		private SimpleButton btnTest;
		private LabelControl lblActionHintsTreeList;
		private HintsTreeList lstActionHints;
		private HintsDisplaySettings hsSettings;
		private CheckEdit chkFadeOut;

		public OptActionHints() {
			InitializeComponent();
		}

		private void InitializeComponent() {
			this.chkEnabled = new CheckEdit();
			this.chkFadeIn = new CheckEdit();
			this.chkFadeOut = new CheckEdit();
			this.edtOpacity = new SpinEdit();
			this.lblOpacity = new LabelControl();
			this.lblFontName = new LabelControl();
			this.lblFontSize = new LabelControl();
			this.edtFontSize = new SpinEdit();
			this.fntDlg = new FontDialog();
			this.cmbFontName = new ComboBoxEdit();
			this.grpOptions = new GroupControl();
			this.btnTest = new SimpleButton();
			this.edtDisplayTime = new SpinEdit();
			this.lblDisplayTime = new LabelControl();
			this.lblActionHintsTreeList = new LabelControl();
			this.hsSettings = new HintsDisplaySettings();
			this.lstActionHints = new HintsTreeList();
			((ISupportInitialize)(this.chkEnabled.Properties)).BeginInit();
			((ISupportInitialize)(this.chkFadeIn.Properties)).BeginInit();
			((ISupportInitialize)(this.chkFadeOut.Properties)).BeginInit();
			((ISupportInitialize)(this.edtOpacity.Properties)).BeginInit();
			((ISupportInitialize)(this.edtFontSize.Properties)).BeginInit();
			((ISupportInitialize)(this.cmbFontName.Properties)).BeginInit();
			((ISupportInitialize)(this.grpOptions)).BeginInit();
			this.grpOptions.SuspendLayout();
			((ISupportInitialize)(this.edtDisplayTime.Properties)).BeginInit();
			((ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// chkEnabled
			// 
			this.chkEnabled.Location = new Point(4, 2);
			this.chkEnabled.Name = "chkEnabled";
			this.chkEnabled.Properties.Caption = "Enabled";
			this.chkEnabled.Size = new Size(75, 18);
			this.chkEnabled.TabIndex = 0;
			this.chkEnabled.CheckedChanged += new EventHandler(this.chkEnabled_CheckedChanged);
			// 
			// chkFadeIn
			// 
			this.chkFadeIn.Location = new Point(8, 27);
			this.chkFadeIn.Name = "chkFadeIn";
			this.chkFadeIn.Properties.Caption = "Fade In";
			this.chkFadeIn.Size = new Size(75, 18);
			this.chkFadeIn.TabIndex = 0;
			// 
			// chkFadeOut
			// 
			this.chkFadeOut.Location = new Point(8, 51);
			this.chkFadeOut.Name = "chkFadeOut";
			this.chkFadeOut.Properties.Caption = "Fade Out";
			this.chkFadeOut.Size = new Size(75, 18);
			this.chkFadeOut.TabIndex = 1;
			// 
			// edtOpacity
			// 
			this.edtOpacity.EditValue = new decimal(new int[] { 100, 0, 0, 0 });
			this.edtOpacity.Location = new Point(248, 75);
			this.edtOpacity.Name = "edtOpacity";
			this.edtOpacity.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton() });
			this.edtOpacity.Properties.DisplayFormat.FormatString = "0\\%";
			this.edtOpacity.Properties.DisplayFormat.FormatType = FormatType.Custom;
			this.edtOpacity.Properties.Mask.EditMask = "P0";
			this.edtOpacity.Properties.MaxValue = new decimal(new int[] { 100, 0, 0, 0 });
			this.edtOpacity.Properties.MinValue = new decimal(new int[] { 1, 0, 0, 0 });
			this.edtOpacity.Size = new Size(52, 20);
			this.edtOpacity.TabIndex = 9;
			// 
			// lblOpacity
			// 
			this.lblOpacity.AutoSize = true;
			this.lblOpacity.Location = new Point(174, 78);
			this.lblOpacity.Name = "lblOpacity";
			this.lblOpacity.Size = new Size(48, 13);
			this.lblOpacity.TabIndex = 8;
			this.lblOpacity.Text = "Opacity:";
			// 
			// lblFontName
			// 
			this.lblFontName.AutoSize = true;
			this.lblFontName.Location = new Point(174, 27);
			this.lblFontName.Name = "lblFontName";
			this.lblFontName.Size = new Size(63, 13);
			this.lblFontName.TabIndex = 4;
			this.lblFontName.Text = "Font Name:";
			// 
			// lblFontSize
			// 
			this.lblFontSize.AutoSize = true;
			this.lblFontSize.Location = new Point(174, 53);
			this.lblFontSize.Name = "lblFontSize";
			this.lblFontSize.Size = new Size(55, 13);
			this.lblFontSize.TabIndex = 6;
			this.lblFontSize.Text = "Font Size:";
			// 
			// edtFontSize
			// 
			this.edtFontSize.EditValue = new decimal(new int[] { 14, 0, 0, 0 });
			this.edtFontSize.Location = new Point(248, 50);
			this.edtFontSize.Name = "edtFontSize";
			this.edtFontSize.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton() });
			this.edtFontSize.Properties.Mask.EditMask = "n0";
			this.edtFontSize.Properties.MaxValue = new decimal(new int[] { 72, 0, 0, 0 });
			this.edtFontSize.Properties.MinValue = new decimal(new int[] { 6, 0, 0, 0 });
			this.edtFontSize.Size = new Size(52, 20);
			this.edtFontSize.TabIndex = 7;
			// 
			// fntDlg
			// 
			this.fntDlg.AllowVerticalFonts = false;
			this.fntDlg.Color = SystemColors.ControlText;
			this.fntDlg.FontMustExist = true;
			// 
			// cmbFontName
			// 
			this.cmbFontName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.cmbFontName.EditValue = "Impact";
			this.cmbFontName.Location = new Point(248, 24);
			this.cmbFontName.Name = "cmbFontName";
			this.cmbFontName.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Combo) });
			this.cmbFontName.Size = new Size(228, 20);
			this.cmbFontName.TabIndex = 5;
			this.cmbFontName.QueryPopUp += new CancelEventHandler(this.cmbFontName_QueryPopUp);
			// 
			// grpOptions
			// 
			this.grpOptions.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.grpOptions.Controls.Add(this.btnTest);
			this.grpOptions.Controls.Add(this.chkFadeOut);
			this.grpOptions.Controls.Add(this.chkFadeIn);
			this.grpOptions.Controls.Add(this.edtOpacity);
			this.grpOptions.Controls.Add(this.lblOpacity);
			this.grpOptions.Controls.Add(this.lblFontSize);
			this.grpOptions.Controls.Add(this.cmbFontName);
			this.grpOptions.Controls.Add(this.lblFontName);
			this.grpOptions.Controls.Add(this.edtFontSize);
			this.grpOptions.Controls.Add(this.edtDisplayTime);
			this.grpOptions.Controls.Add(this.lblDisplayTime);
			this.grpOptions.Location = new Point(3, 21);
			this.grpOptions.Name = "grpOptions";
			this.grpOptions.Size = new Size(493, 107);
			this.grpOptions.TabIndex = 1;
			this.grpOptions.Text = "Settings";
			// 
			// btnTest
			// 
			this.btnTest.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.btnTest.Location = new Point(407, 72);
			this.btnTest.Name = "btnTest";
			this.btnTest.Size = new Size(75, 23);
			this.btnTest.TabIndex = 10;
			this.btnTest.Text = "Test";
			this.btnTest.Click += new EventHandler(this.btnTest_Click);
			// 
			// edtDisplayTime
			// 
			this.edtDisplayTime.EditValue = new decimal(new int[] { 2000, 0, 0, 0 });
			this.edtDisplayTime.Location = new Point(100, 75);
			this.edtDisplayTime.Name = "edtDisplayTime";
			this.edtDisplayTime.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton() });
			this.edtDisplayTime.Properties.DisplayFormat.FormatString = "n0";
			this.edtDisplayTime.Properties.DisplayFormat.FormatType = FormatType.Numeric;
			this.edtDisplayTime.Properties.Increment = new decimal(new int[] { 500, 0, 0, 0 });
			this.edtDisplayTime.Properties.Mask.EditMask = "n0";
			this.edtDisplayTime.Properties.MaxValue = new decimal(new int[] { 10000, 0, 0, 0 });
			this.edtDisplayTime.Properties.MinValue = new decimal(new int[] { 50, 0, 0, 0 });
			this.edtDisplayTime.Size = new Size(64, 20);
			this.edtDisplayTime.TabIndex = 3;
			// 
			// lblDisplayTime
			// 
			this.lblDisplayTime.AutoSize = true;
			this.lblDisplayTime.Location = new Point(7, 78);
			this.lblDisplayTime.Name = "lblDisplayTime";
			this.lblDisplayTime.Size = new Size(70, 13);
			this.lblDisplayTime.TabIndex = 2;
			this.lblDisplayTime.Text = "Display Time:";
			// 
			// lblActionHintsTreeList
			// 
			this.lblActionHintsTreeList.Location = new Point(8, 136);
			this.lblActionHintsTreeList.Name = "lblActionHintsTreeList";
			this.lblActionHintsTreeList.Size = new Size(100, 24);
			this.lblActionHintsTreeList.TabIndex = 2;
			this.lblActionHintsTreeList.Text = "Action Hints:";
			// 
			// lstActionHints
			// 
			this.lstActionHints.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.lstActionHints.Location = new Point(8, 155);
			this.lstActionHints.Name = "lstActionHints";
			this.lstActionHints.Size = new Size(148, 239);
			this.lstActionHints.TabIndex = 5;
			this.lstActionHints.UpdateHintDetails += new UpdateHintDetailsEventHandler(this.lstActionHints_UpdateHintDetails);
			// 
			// hsSettings
			// 
			this.hsSettings.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
			this.hsSettings.Enabled = false;
			this.hsSettings.Location = new Point(164, 135);
			this.hsSettings.Name = "hsSettings";
			this.hsSettings.Size = new Size(332, 260);
			this.hsSettings.TabIndex = 6;
			this.hsSettings.DisplayOptionsChanged += new EventHandler(this.hsSettings_DisplayOptionsChanged);
			// 
			// OptActionHints
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.Controls.Add(this.hsSettings);
			this.Controls.Add(this.lstActionHints);
			this.Controls.Add(this.grpOptions);
			this.Controls.Add(this.chkEnabled);
			this.Controls.Add(this.lblActionHintsTreeList);
			this.Name = "OptActionHints";
			this.Size = new Size(502, 401);
			this.CancelChanges += new OptionsPage.CancelChangesEventHandler(this.OptActionHints_CancelChanges);
			this.PreparePage += new OptionsPage.PreparePageEventHandler(this.OptActionHints_PreparePage);
			this.RestoreDefaults += new OptionsPage.RestoreDefaultsEventHandler(this.OptActionHints_RestoreDefaults);
			this.CommitChanges += new OptionsPage.CommitChangesEventHandler(this.OptActionHints_CommitChanges);
			((ISupportInitialize)(this.chkEnabled.Properties)).EndInit();
			((ISupportInitialize)(this.chkFadeIn.Properties)).EndInit();
			((ISupportInitialize)(this.chkFadeOut.Properties)).EndInit();
			((ISupportInitialize)(this.edtOpacity.Properties)).EndInit();
			((ISupportInitialize)(this.edtFontSize.Properties)).EndInit();
			((ISupportInitialize)(this.cmbFontName.Properties)).EndInit();
			((ISupportInitialize)(this.grpOptions)).EndInit();
			this.grpOptions.ResumeLayout(false);
			this.grpOptions.PerformLayout();
			((ISupportInitialize)(this.edtDisplayTime.Properties)).EndInit();
			((ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Convert.ToInt32 on the decimal spin values rounds to an integer. The masks keep them
		/// whole, so a font size of 14 stays 14. This runs after CommitChanges has written storage,
		/// so storage and the live hint manager end with the same values.
		/// </summary>
		public void WriteSettingsDirectlyToCore() {
			CodeRush.ActionHint.Font = new Font(cmbFontName.Text, Convert.ToInt32(edtFontSize.Value));
			CodeRush.ActionHint.Opacity = Convert.ToInt32(edtOpacity.Value);
			CodeRush.ActionHint.FadeIn = chkFadeIn.Checked;
			CodeRush.ActionHint.FadeOut = chkFadeOut.Checked;
			CodeRush.ActionHint.Enabled = chkEnabled.Checked;
			CodeRush.ActionHint.DisplayTime = Convert.ToInt32(edtDisplayTime.Value);
            CodeRush.ActionHint.SaveHintManagerSettings();
		}

		/// <summary>
		/// Undoes Test previews using the values captured by GetOriginalArrowSettings; it relies on
		/// Reload having run first.
		/// </summary>
		private void RestoreOriginalArrowSettings() {
			Arrow.DefaultOpacity = _SavedDefaultOpacity;
			Arrow.FadeIn = _SavedFadeIn;
			Arrow.FadeOut = _SavedFadeOut;
			Arrow.StayUpTime = _SavedStayUpTime;
		}

		/// <summary>
		/// Sets the flag only after all four values are copied, which unlocks the Test button.
		/// </summary>
		private void GetOriginalArrowSettings() {
			_SavedDefaultOpacity = Arrow.DefaultOpacity;
			_SavedFadeIn = Arrow.FadeIn;
			_SavedFadeOut = Arrow.FadeOut;
			_SavedStayUpTime = Arrow.StayUpTime;
			_SavedOriginalSettings = true;
		}

		private void cmbFontName_QueryPopUp(object sender, CancelEventArgs e) {
			// The flag is cleared before loading, so later pop-ups keep the list, including any
			// earlier selection.
			if(_NeedToLoadFonts) {
				_NeedToLoadFonts = false;
				this.cmbFontName.Properties.Items.Clear();
				this.cmbFontName.Properties.BeginUpdate();
				try {
					foreach(FontFamily family in FontFamily.Families) {
						cmbFontName.Properties.Items.Add(family.Name);
					}
				}
				finally {
					this.cmbFontName.Properties.EndUpdate();
				}
			}
		}

		private void btnTest_Click(object sender, EventArgs e) {
			if(!_SavedOriginalSettings)
				return;
			// The preview writes straight into Arrow's static settings, so the values stay in
			// effect after the arrow closes until CancelChanges restores the snapshot.
			Font fnt = new Font(cmbFontName.Text, Convert.ToInt32(edtFontSize.Text));
			Arrow.DefaultOpacity = Convert.ToInt32(edtOpacity.EditValue);
			Arrow.FadeIn = chkFadeIn.Checked;
			Arrow.FadeOut = chkFadeOut.Checked;
			Arrow.StayUpTime = Convert.ToInt32(edtDisplayTime.EditValue);
			Arrow arrow = Arrow.PointTo(btnTest, 20, "Sample", fnt, Color.Blue);
			// PointTo can return null, and then nothing is shown.
			if (arrow != null)
				arrow.Show();
		}

		private void Reload(DecoupledStorage storage) {
			// Each key falls back to the same default that RestoreDefaults and the designer use;
			// for example, a missing FontSize reads as 14.
			cmbFontName.Text = storage.ReadString("Preferences", "FontName", "Impact");
			edtFontSize.Text = storage.ReadInt32("Preferences", "FontSize", 14).ToString();
			edtOpacity.Text = storage.ReadInt32("Preferences", "Opacity", 100).ToString();
			chkEnabled.Checked = storage.ReadBoolean("Preferences", "Enabled", true);
			chkFadeIn.Checked = storage.ReadBoolean("Preferences", "FadeIn", true);
			chkFadeOut.Checked = storage.ReadBoolean("Preferences", "FadeOut", true);
			edtDisplayTime.Text = storage.ReadInt32("Preferences", "DisplayTime", 2000).ToString();
			// The snapshot is taken on every reload, so a later Cancel returns Arrow to what it
			// was when the page was last loaded.
			GetOriginalArrowSettings();
            // The manager is initialized and its settings saved before the tree list reads hints
            // from it.
            CodeRush.ActionHint.InitializeHintManager();
			CodeRush.ActionHint.SaveHintManagerSettings();
			lstActionHints.LoadHints(CodeRush.ActionHint.HintManager);
			// Hints stored as off raise no CheckedChanged, and loading the hints enables the
			// per-hint panel, so the page is greyed out here.
			if(!chkEnabled.Checked)
				chkEnabled_CheckedChanged(chkEnabled, EventArgs.Empty);
		}

		protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea) {
			Reload(ea.Storage);
		}

		private void OptActionHints_PreparePage(object sender, OptionsPageStorageEventArgs ea) {
			Reload(ea.Storage);
		}

		private void OptActionHints_CommitChanges(object sender, OptionsPageStorageEventArgs ea) {
			ea.Storage.WriteString("Preferences", "FontName", cmbFontName.Text);
			ea.Storage.WriteInt32("Preferences", "FontSize", Convert.ToInt32(edtFontSize.Value));
			ea.Storage.WriteInt32("Preferences", "DisplayTime", Convert.ToInt32(edtDisplayTime.Value));
			ea.Storage.WriteInt32("Preferences", "Opacity", Convert.ToInt32(edtOpacity.Value));
			ea.Storage.WriteBoolean("Preferences", "Enabled", chkEnabled.Checked);
			ea.Storage.WriteBoolean("Preferences", "FadeIn", chkFadeIn.Checked);
			ea.Storage.WriteBoolean("Preferences", "FadeOut", chkFadeOut.Checked);
			WriteSettingsDirectlyToCore();
		}

		private void OptActionHints_CancelChanges(object sender, OptionsPageStorageEventArgs ea) {
            // Cancel reinitializes the hint manager and restores Arrow's statics, so Test previews
            // do not outlive the dialog.
            CodeRush.ActionHint.InitializeHintManager();
			RestoreOriginalArrowSettings();
		}

		private void OptActionHints_RestoreDefaults(object sender, OptionsPageEventArgs ea) {
			cmbFontName.Text = "Impact";
			edtFontSize.Text = "14";
			edtOpacity.Text = "100";
			edtDisplayTime.Text = "2000";
			chkEnabled.Checked = true;
			chkFadeIn.Checked = true;
			chkFadeOut.Checked = true;
			// When Checked was false, setting it to true also raises CheckedChanged, which
			// re-enables the list and the per-hint panel.
			grpOptions.Enabled = chkEnabled.Checked;
		}

		void EnableDisplayOptions() {
			// This only ever enables the panel; an empty tree leaves it as it was.
			if(this.lstActionHints.TreeList.Nodes.Count > 0)
				this.hsSettings.Enabled = true;
		}

		private void lstActionHints_UpdateHintDetails(object sender, TreeListNode node) {
			EnableDisplayOptions();
			hsSettings.UpdateHintDetails(this.lstActionHints, node);
		}

		private void hsSettings_DisplayOptionsChanged(object sender, EventArgs e) {
			// Each change in the panel is copied at once into the hint stats held by the list.
			hsSettings.TransferControlsToHintStats(this.lstActionHints);
		}

		private void chkEnabled_CheckedChanged(object sender, EventArgs e) {
			bool enabled = chkEnabled.Checked;
			grpOptions.Enabled = enabled;
			lstActionHints.Enabled = enabled;
			// With hints enabled but an empty tree, the per-hint panel stays disabled.
			hsSettings.Enabled = enabled && lstActionHints.TreeList.Nodes.Count > 0;
		}
	}
}
