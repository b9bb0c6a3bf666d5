/*
 * An options page with two check boxes: one turns early experience (beta) refactorings on and one
 * allows advanced availability checks. It also shows a panel whose link opens a web page through
 * CodeRush.ShowURL. When the page is prepared or its options change, the storage is loaded into
 * the static EarlyExperienceOptions, and then Enabled and UseAdvancedChecks are copied into the
 * check boxes. Commit goes the other way: check-box states are written into those static options,
 * which are then saved to the event's storage.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;

namespace Refactor_Engine {
	public class OptEarlyExperience : OptionsPage {
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Panel pnlWarning;
		private System.Windows.Forms.LinkLabel lnkSupportCenter;
		private System.Windows.Forms.Label lblWarning2;
		private System.Windows.Forms.PictureBox pbxWarning;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkAdvancedChecks;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkEarlyExperience;

		public OptEarlyExperience() {
			InitializeComponent();
		}

		protected override void Initialize() {
			base.Initialize();
		}

		public static string GetCategory() { return "Editor\\Refactoring"; }
		public static string GetPageName() { return "Early Experience"; }
		/// <summary>
		/// Opens the storage keyed by this page's category and page name, the same pair the
		/// Category and PageName overrides report.
		/// </summary>
		public static DecoupledStorage Storage { get { return CodeRush.Options.GetStorage(GetCategory(), GetPageName()); } }
		public override string Category { get { return GetCategory(); } }
		public override string PageName { get { return GetPageName(); } }

		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptEarlyExperience));
			this.pnlWarning = new System.Windows.Forms.Panel();
			this.lnkSupportCenter = new System.Windows.Forms.LinkLabel();
			this.lblWarning2 = new System.Windows.Forms.Label();
			this.pbxWarning = new System.Windows.Forms.PictureBox();
			this.chkEarlyExperience = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkAdvancedChecks = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.pnlWarning.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbxWarning)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkEarlyExperience.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkAdvancedChecks.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// pnlWarning
			// 
			this.pnlWarning.AutoScroll = true;
			this.pnlWarning.BackColor = System.Drawing.SystemColors.InactiveBorder;
			this.pnlWarning.Controls.Add(this.lnkSupportCenter);
			this.pnlWarning.Controls.Add(this.lblWarning2);
			this.pnlWarning.Controls.Add(this.pbxWarning);
			this.pnlWarning.Location = new System.Drawing.Point(10, 53);
			this.pnlWarning.Name = "pnlWarning";
			this.pnlWarning.Size = new System.Drawing.Size(272, 32);
			this.pnlWarning.TabIndex = 4;
			// 
			// lnkSupportCenter
			// 
			this.lnkSupportCenter.AutoSize = true;
			this.lnkSupportCenter.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(66)))), ((int)(((byte)(98)))), ((int)(((byte)(225)))));
			this.lnkSupportCenter.Location = new System.Drawing.Point(184, 8);
			this.lnkSupportCenter.Name = "lnkSupportCenter";
			this.lnkSupportCenter.Size = new System.Drawing.Size(81, 13);
			this.lnkSupportCenter.TabIndex = 3;
			this.lnkSupportCenter.TabStop = true;
			this.lnkSupportCenter.Text = "Support Center";
			this.lnkSupportCenter.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkSupportCenter_LinkClicked);
			// 
			// lblWarning2
			// 
			this.lblWarning2.AutoSize = true;
			this.lblWarning2.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblWarning2.Location = new System.Drawing.Point(32, 8);
			this.lblWarning2.Name = "lblWarning2";
			this.lblWarning2.Size = new System.Drawing.Size(141, 13);
			this.lblWarning2.TabIndex = 2;
			this.lblWarning2.Text = "Please report any issues to:";
			// 
			// pbxWarning
			// 
			this.pbxWarning.Image = ((System.Drawing.Image)(resources.GetObject("pbxWarning.Image")));
			this.pbxWarning.Location = new System.Drawing.Point(8, 8);
			this.pbxWarning.Name = "pbxWarning";
			this.pbxWarning.Size = new System.Drawing.Size(16, 16);
			this.pbxWarning.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pbxWarning.TabIndex = 8;
			this.pbxWarning.TabStop = false;
			// 
			// chkEarlyExperience
			// 
			this.chkEarlyExperience.Location = new System.Drawing.Point(8, 8);
			this.chkEarlyExperience.Name = "chkEarlyExperience";
			this.chkEarlyExperience.Properties.Caption = "Enable early experience (beta) refactorings ";
			this.chkEarlyExperience.Size = new System.Drawing.Size(520, 18);
			this.chkEarlyExperience.TabIndex = 1;
			// 
			// chkAdvancedChecks
			// 
			this.chkAdvancedChecks.Location = new System.Drawing.Point(30, 29);
			this.chkAdvancedChecks.Name = "chkAdvancedChecks";
			this.chkAdvancedChecks.Properties.Caption = "Allow advanced availability checks";
			this.chkAdvancedChecks.Size = new System.Drawing.Size(520, 18);
			this.chkAdvancedChecks.TabIndex = 5;
			// 
			// OptEarlyExperience
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.chkAdvancedChecks);
			this.Controls.Add(this.chkEarlyExperience);
			this.Controls.Add(this.pnlWarning);
			this.Name = "OptEarlyExperience";
			this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptEarlyExperience_CommitChanges);
			this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptEarlyExperience_PreparePage);
			this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptEarlyExperience_RestoreDefaults);
			this.pnlWarning.ResumeLayout(false);
			this.pnlWarning.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbxWarning)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkEarlyExperience.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkAdvancedChecks.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);

		}

		protected override void Dispose( bool disposing ) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Load must run first, because the check boxes are filled from the static option values it
		/// sets; without it they would show whatever those values held before.
		/// </summary>
		private void Reload(DecoupledStorage storage) {
			DevExpress.Refactor.Core.EarlyExperienceOptions.Load(storage);
			TransferOptionsToUI(DevExpress.Refactor.Core.EarlyExperienceOptions.Enabled, DevExpress.Refactor.Core.EarlyExperienceOptions.UseAdvancedChecks);
		}
		
		protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea) {
			Reload(ea.Storage);
		}

		/// <summary>
		/// The one-argument form always clears the advanced-checks box by passing false.
		/// </summary>
		private void TransferOptionsToUI(bool enabled) {
			TransferOptionsToUI(enabled, false);
		}

		private void TransferOptionsToUI(bool enabled, bool useAdvancedChecks) {
			chkEarlyExperience.Checked = enabled;
			chkAdvancedChecks.Checked = useAdvancedChecks;
		}

		private void GetOptionsFromUI() {
			DevExpress.Refactor.Core.EarlyExperienceOptions.Enabled = chkEarlyExperience.Checked;
			DevExpress.Refactor.Core.EarlyExperienceOptions.UseAdvancedChecks = chkAdvancedChecks.Checked;
		}

		/// <summary>
		/// GetOptionsFromUI must come before Save, or the previously loaded values would be saved
		/// instead of the user's choices.
		/// </summary>
		private void OptEarlyExperience_CommitChanges(object sender, OptionsPageStorageEventArgs ea) {
			GetOptionsFromUI();
			DevExpress.Refactor.Core.EarlyExperienceOptions.Save(ea.Storage);
		}

		private void OptEarlyExperience_PreparePage(object sender, OptionsPageStorageEventArgs ea) {
			Reload(ea.Storage);
		}

		/// <summary>
		/// Only the check boxes change here: early experience takes EarlyExperienceOptions.Default
		/// and advanced checks are cleared. Nothing reaches storage until a commit.
		/// </summary>
		private void OptEarlyExperience_RestoreDefaults(object sender, OptionsPageEventArgs ea) {
			TransferOptionsToUI(DevExpress.Refactor.Core.EarlyExperienceOptions.Default);
		}

		private void lnkSupportCenter_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e) { CodeRush.ShowURL("http://www.vendor.example/Support/Center/"); }
	}
}
