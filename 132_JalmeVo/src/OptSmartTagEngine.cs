/*
 * Moves smart tag settings between a SmartTagOptions object and this options page's check boxes,
 * wait-time edit and icon appearance control. PreparePage and HandleOptionsChanged reload the
 * controls from the storage the event supplies, CommitChanges writes the controls back, and
 * RestoreDefaults fills the controls from SmartTagOptions.Default. The _InnerChange flag keeps the
 * CheckedChanged handlers quiet while code fills the controls. The static LoadOptions and
 * SaveOptions reach the same storage without an open page.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

using DevExpress.ZenmeRix.Controls.XtraBars;
using DevExpress.ZenmeRix.Controls.XtraEditors;

using DevExpress.CodeRush.Core;

namespace JalmeVo {

	public class OptSmartTagEngine : DevExpress.CodeRush.Core.OptionsPage, DevExpress.CodeRush.Core.IColorSamplePreviewProvider {

		/// <summary>
		/// Wait-time bounds in milliseconds: entered values are clamped to 70..10000, and unusable
		/// text falls back to 250.
		/// </summary>
		private const int INT_DefaultSmartTagWaitTime = 250;
		private const int INT_MaxSmartTagWaitTime = 10000;
		private const int INT_MinSmartTagWaitTime = 70;

		private System.ComponentModel.Container components;

		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkEnableSmartTags;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkEnableSmartTagsWhileDebugging;
		private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit edSmartTagWaitTime;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label3;
		private SmartTagAppearanceSettings asIconSettings;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkShowMenuWhenSingle;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkExecuteWhenSingle;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkShowMsg;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label1;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkAddToContextMenu;
		private DevExpress.ZenmeRix.Controls.XtraEditors.GroupControl groupControl1;
		private DevExpress.ZenmeRix.Controls.XtraEditors.GroupControl groupControl2;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkUseAsyncPopup;

		/// <summary>
		/// True only while TransferToControls writes to the controls, so the CheckedChanged
		/// handlers skip their enabling pass.
		/// </summary>
		private bool _InnerChange;

		public OptSmartTagEngine() {
			InitializeComponent();
			asIconSettings.SetParentOptionsPage(this);
		}
		protected override void Initialize() {
			base.Initialize();
		}
		public static string GetCategory() {
			return "Editor";
		}
		public static string GetPageName() {
			return "Smart Tags";
		}
		/// <summary>
		/// Fetched from the CodeRush options on every access, under category "Editor" and page
		/// "Smart Tags"; the static load and save methods dispose what they receive.
		/// </summary>
		public static DevExpress.CodeRush.Core.DecoupledStorage Storage {
			get { return DevExpress.CodeRush.Core.CodeRush.Options.GetStorage(GetCategory(), GetPageName()); }
		}
		public override string Category {
			get { return GetCategory(); }
		}
		public override string PageName {
			get { return GetPageName(); }
		}
		private void InitializeComponent() {
			this.chkEnableSmartTagsWhileDebugging = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.edSmartTagWaitTime = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
			this.label4 = new System.Windows.Forms.Label();
			this.chkEnableSmartTags = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.label3 = new System.Windows.Forms.Label();
			this.chkShowMenuWhenSingle = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkExecuteWhenSingle = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkShowMsg = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.label7 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.chkAddToContextMenu = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.groupControl1 = new DevExpress.ZenmeRix.Controls.XtraEditors.GroupControl();
			this.groupControl2 = new DevExpress.ZenmeRix.Controls.XtraEditors.GroupControl();
			this.chkUseAsyncPopup = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.asIconSettings = new JalmeVo.SmartTagAppearanceSettings();
			((System.ComponentModel.ISupportInitialize)(Images16x16)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkEnableSmartTagsWhileDebugging.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.edSmartTagWaitTime.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkEnableSmartTags.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkShowMenuWhenSingle.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkExecuteWhenSingle.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkShowMsg.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkAddToContextMenu.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.groupControl1)).BeginInit();
			this.groupControl1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.groupControl2)).BeginInit();
			this.groupControl2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.chkUseAsyncPopup.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// chkEnableSmartTagsWhileDebugging
			// 
			this.chkEnableSmartTagsWhileDebugging.Location = new System.Drawing.Point(4, 42);
			this.chkEnableSmartTagsWhileDebugging.Name = "chkEnableSmartTagsWhileDebugging";
			this.chkEnableSmartTagsWhileDebugging.Properties.Caption = "Enable ZenmeRix smart tags while debugging";
			this.chkEnableSmartTagsWhileDebugging.Size = new System.Drawing.Size(516, 18);
			this.chkEnableSmartTagsWhileDebugging.TabIndex = 1;
			// 
			// edSmartTagWaitTime
			// 
			this.edSmartTagWaitTime.EditValue = "1500";
			this.edSmartTagWaitTime.Location = new System.Drawing.Point(197, 106);
			this.edSmartTagWaitTime.Name = "edSmartTagWaitTime";
			this.edSmartTagWaitTime.Size = new System.Drawing.Size(44, 20);
			this.edSmartTagWaitTime.TabIndex = 3;
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(246, 109);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(20, 13);
			this.label4.TabIndex = 4;
			this.label4.Text = "ms";
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// chkEnableSmartTags
			// 
			this.chkEnableSmartTags.Location = new System.Drawing.Point(4, 20);
			this.chkEnableSmartTags.Name = "chkEnableSmartTags";
			this.chkEnableSmartTags.Properties.Caption = "Enable ZenmeRix smart tags";
			this.chkEnableSmartTags.Size = new System.Drawing.Size(262, 18);
			this.chkEnableSmartTags.TabIndex = 0;
			this.chkEnableSmartTags.CheckedChanged += new System.EventHandler(this.chkEnableSmartTags_CheckedChanged);
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(3, 110);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(175, 13);
			this.label3.TabIndex = 2;
			this.label3.Text = "Show smart tags after VS idle time:";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// chkShowMenuWhenSingle
			// 
			this.chkShowMenuWhenSingle.Location = new System.Drawing.Point(30, 88);
			this.chkShowMenuWhenSingle.Name = "chkShowMenuWhenSingle";
			this.chkShowMenuWhenSingle.Properties.Caption = "Show the available provider on a menu";
			this.chkShowMenuWhenSingle.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(-1));
			this.chkShowMenuWhenSingle.Properties.RadioGroupIndex = 2;
			this.chkShowMenuWhenSingle.Size = new System.Drawing.Size(406, 18);
			this.chkShowMenuWhenSingle.TabIndex = 4;
			this.chkShowMenuWhenSingle.TabStop = false;
			// 
			// chkExecuteWhenSingle
			// 
			this.chkExecuteWhenSingle.EditValue = true;
			this.chkExecuteWhenSingle.Location = new System.Drawing.Point(30, 65);
			this.chkExecuteWhenSingle.Name = "chkExecuteWhenSingle";
			this.chkExecuteWhenSingle.Properties.Caption = "Execute the provider immediately";
			this.chkExecuteWhenSingle.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(-1));
			this.chkExecuteWhenSingle.Properties.RadioGroupIndex = 2;
			this.chkExecuteWhenSingle.Size = new System.Drawing.Size(457, 18);
			this.chkExecuteWhenSingle.TabIndex = 3;
			// 
			// chkShowMsg
			// 
			this.chkShowMsg.Location = new System.Drawing.Point(207, 21);
			this.chkShowMsg.Name = "chkShowMsg";
			this.chkShowMsg.Properties.Caption = "Show notification";
			this.chkShowMsg.Size = new System.Drawing.Size(138, 18);
			this.chkShowMsg.TabIndex = 1;
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(12, 23);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(181, 13);
			this.label7.TabIndex = 0;
			this.label7.Text = "If there are no operations available:";
			this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(12, 46);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(167, 13);
			this.label6.TabIndex = 2;
			this.label6.Text = "If only one operation is available:";
			this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(3, 3);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(439, 13);
			this.label1.TabIndex = 13;
			this.label1.Text = "Smart tags indicate the availability of a refactoring or code change operation at" +
				" the caret.";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// chkAddToContextMenu
			// 
			this.chkAddToContextMenu.Location = new System.Drawing.Point(4, 64);
			this.chkAddToContextMenu.Name = "chkAddToContextMenu";
			this.chkAddToContextMenu.Properties.Caption = "Add smart tag items to VS context menu";
			this.chkAddToContextMenu.Size = new System.Drawing.Size(256, 18);
			this.chkAddToContextMenu.TabIndex = 14;
			// 
			// groupControl1
			// 
			this.groupControl1.Controls.Add(this.asIconSettings);
			this.groupControl1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.groupControl1.Location = new System.Drawing.Point(0, 244);
			this.groupControl1.Name = "groupControl1";
			this.groupControl1.Size = new System.Drawing.Size(548, 257);
			this.groupControl1.TabIndex = 16;
			this.groupControl1.Text = "Appearance";
			// 
			// groupControl2
			// 
			this.groupControl2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.groupControl2.Controls.Add(this.chkShowMenuWhenSingle);
			this.groupControl2.Controls.Add(this.label7);
			this.groupControl2.Controls.Add(this.chkExecuteWhenSingle);
			this.groupControl2.Controls.Add(this.label6);
			this.groupControl2.Controls.Add(this.chkShowMsg);
			this.groupControl2.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.groupControl2.Location = new System.Drawing.Point(0, 133);
			this.groupControl2.Name = "groupControl2";
			this.groupControl2.Size = new System.Drawing.Size(548, 111);
			this.groupControl2.TabIndex = 17;
			this.groupControl2.Text = "When the smart tag key is pressed";
			// 
			// chkUseAsyncPopup
			// 
			this.chkUseAsyncPopup.Location = new System.Drawing.Point(4, 86);
			this.chkUseAsyncPopup.Name = "chkUseAsyncPopup";
			this.chkUseAsyncPopup.Properties.Caption = "Use asynchronous Smart Tag Popup Menu";
			this.chkUseAsyncPopup.Size = new System.Drawing.Size(256, 18);
			this.chkUseAsyncPopup.TabIndex = 18;
			this.chkUseAsyncPopup.CheckedChanged += new System.EventHandler(this.chkUseAsyncPopup_CheckedChanged);
			// 
			// asIconSettings
			// 
			this.asIconSettings.BorderColor = System.Drawing.Color.Red;
			this.asIconSettings.CircleColor = System.Drawing.Color.LightCoral;
			this.asIconSettings.CircleOpacity = 0;
			this.asIconSettings.Location = new System.Drawing.Point(21, 22);
			this.asIconSettings.Name = "asIconSettings";
			this.asIconSettings.Size = new System.Drawing.Size(236, 148);
			this.asIconSettings.TabIndex = 8;
			// 
			// OptSmartTagEngine
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.chkUseAsyncPopup);
			this.Controls.Add(this.groupControl2);
			this.Controls.Add(this.groupControl1);
			this.Controls.Add(this.chkAddToContextMenu);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.chkEnableSmartTagsWhileDebugging);
			this.Controls.Add(this.edSmartTagWaitTime);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.chkEnableSmartTags);
			this.Controls.Add(this.label3);
			this.Name = "OptSmartTagEngine";
			this.Size = new System.Drawing.Size(548, 501);
			this.Title = "Smart Tags Setup";
			this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptSmartTagEngine_CommitChanges);
			this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptSmartTagEngine_PreparePage);
			this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptSmartTagEngine_RestoreDefaults);
			((System.ComponentModel.ISupportInitialize)(Images16x16)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkEnableSmartTagsWhileDebugging.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.edSmartTagWaitTime.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkEnableSmartTags.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkShowMenuWhenSingle.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkExecuteWhenSingle.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkShowMsg.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkAddToContextMenu.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.groupControl1)).EndInit();
			this.groupControl1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.groupControl2)).EndInit();
			this.groupControl2.ResumeLayout(false);
			this.groupControl2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.chkUseAsyncPopup.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		protected override void Dispose(bool disposing) {
			if (disposing){
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		/// <summary>
		/// Parses and clamps the edit text: "50" gives 70 and "20000" gives 10000. Empty text, or
		/// text Int32.Parse rejects such as "abc" or a number beyond int range, gives 250.
		/// </summary>
		private int GetSmartTagWaitTime() {
			int result = INT_DefaultSmartTagWaitTime;
			if ((edSmartTagWaitTime.Text == null) || (edSmartTagWaitTime.Text.Length == 0)) return result;
			try {
				result = Int32.Parse(edSmartTagWaitTime.Text);
				if (result < INT_MinSmartTagWaitTime) result = INT_MinSmartTagWaitTime;
				else if (result > INT_MaxSmartTagWaitTime) result = INT_MaxSmartTagWaitTime;
			}
			catch {
				result = INT_DefaultSmartTagWaitTime;
			}
			return result;
		}
		/// <summary>
		/// Greys out the no-operation and single-operation choices and their labels whenever the
		/// asynchronous popup box is checked.
		/// </summary>
		private void CheckSmartTagContolsDisabling() {
			bool enable;
			
			enable = true;
			asIconSettings.Enabled = enable;

			bool async = chkUseAsyncPopup.Checked;
			chkShowMenuWhenSingle.Enabled = !async;
			chkExecuteWhenSingle.Enabled = !async;
			chkShowMsg.Enabled = !async;
			label7.Enabled = !async;
			label6.Enabled = !async;
		}
		private void TransferToControls(SmartTagOptions options) {
			if (options == null) return;
			asIconSettings.CircleOpacity = options.CircleOpacity;
			// Set before any check box is written so its handler returns early; enabling is then
			// computed once below, and finally resets the flag even if a setter throws.
			_InnerChange = true;
			try {
				chkShowMsg.Checked = options.ShowNotification;
				chkEnableSmartTags.Checked = options.EnableSmartTags;
				chkEnableSmartTagsWhileDebugging.Checked = options.EnableSmartTagsWhileDebugging;
				edSmartTagWaitTime.Text = options.SmartTagWaitTime.ToString();
				chkExecuteWhenSingle.Checked = options.ExecuteWhenSingleRefactoring;
				// The two single-operation boxes share radio group 2 and are set as opposites;
				// GetFromControls reads back only the execute box.
				chkShowMenuWhenSingle.Checked = !options.ExecuteWhenSingleRefactoring;
				chkAddToContextMenu.Checked = options.AddToVsContextMenu;
				chkUseAsyncPopup.Checked = options.UseAsyncSmartTagMenu;
				CheckSmartTagContolsDisabling();
			} finally {
				_InnerChange = false;
			}	
		}
		private SmartTagOptions GetFromControls() {
			SmartTagOptions result = new SmartTagOptions();
			result.ShowNotification = chkShowMsg.Checked;
			result.EnableSmartTags = chkEnableSmartTags.Checked;
			result.EnableSmartTagsWhileDebugging = chkEnableSmartTagsWhileDebugging.Checked;
			// The clamped or defaulted number is stored, not the raw text, so invalid input is
			// replaced on commit.
			result.SmartTagWaitTime = GetSmartTagWaitTime();
			result.CircleOpacity = asIconSettings.CircleOpacity;
			result.ExecuteWhenSingleRefactoring = chkExecuteWhenSingle.Checked;
			result.EnableSmartTagsWhileDebugging = chkEnableSmartTagsWhileDebugging.Checked;
			result.AddToVsContextMenu = chkAddToContextMenu.Checked;
			result.UseAsyncSmartTagMenu = chkUseAsyncPopup.Checked;
			return result;
		}
		private static SmartTagOptions LoadOptions(DevExpress.CodeRush.Core.DecoupledStorage storage) {
			SmartTagOptions result = new SmartTagOptions();
			// The storage passed in is disposed after loading, so the caller must not use it
			// afterwards.
			using (DevExpress.CodeRush.Core.DecoupledStorage strg = storage) 
				result.Load(strg);
			return result;
		}
		public static SmartTagOptions LoadOptions() {
			return LoadOptions(OptSmartTagEngine.Storage);
		}
		public static void SaveOptions(SmartTagOptions options) {
			if (options == null) return;
			using (DevExpress.CodeRush.Core.DecoupledStorage strg = OptSmartTagEngine.Storage)
				options.Save(strg);
		}
		private void Reload(OptionsPageStorageEventArgs ea) {
			SmartTagOptions sto = new SmartTagOptions();
			sto.Load(ea.Storage);
			TransferToControls(sto);
		}
		protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea) {
			Reload(ea);
		}
		private void OptSmartTagEngine_PreparePage(object sender, OptionsPageStorageEventArgs ea) {
			Reload(ea);
		}
		private void OptSmartTagEngine_CommitChanges(object sender, OptionsPageStorageEventArgs ea) {
			// Clearing first removes any stored keys that the new options do not write.
			ea.Storage.Clear();
			GetFromControls().Save(ea.Storage);
		}
		private void OptSmartTagEngine_RestoreDefaults(object sender, OptionsPageEventArgs ea) {
			// Only the controls change here; storage is written only by a later commit.
			TransferToControls(SmartTagOptions.Default);
		}
		private void chkEnableSmartTags_CheckedChanged(object sender, System.EventArgs e) {
			if (_InnerChange) return;
			CheckSmartTagContolsDisabling();
		}
		private void chkThreeDots_CheckedChanged(object sender, System.EventArgs e) {
			if (_InnerChange) return;
			CheckSmartTagContolsDisabling();
		}

		#region IColorSamplePreviewProvider Members
		/// <summary>
		/// Every color setting gets the same preview control from the icon settings; the setting
		/// argument plays no part.
		/// </summary>
		public Control GetPreview(ColorSetting setting) {
			return asIconSettings.GetPreviewControl();
		}
		private void chkUseAsyncPopup_CheckedChanged(object sender, System.EventArgs e) {
			if (_InnerChange) return;
			CheckSmartTagContolsDisabling();
		}
		#endregion
	}
}
