/*
 * An options page for the click identifier feature: it fills its controls from ClickWordOptions,
 * keeps dependent controls enabled only when their parent checkboxes allow, and writes the values
 * to decoupled storage on commit. PreparePage and HandleOptionsChanged both go through
 * OnPreparePage, and the two CheckedChanged handlers rerun the same toggle methods. The category
 * and page name strings also build Storage, FullPath and Show, so all of them address the same
 * page.
 */
using DevExpress.CodeRush.Core;
using System;
using System.Windows.Forms;
using DevExpress.CodeRush.UserControls;
using System.ComponentModel;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;

namespace CR_ClickIdentifer {
	[UserLevel(UserLevel.NewUser)]
	public class OptClickWord : OptionsPage {
		private System.ComponentModel.IContainer components;
		ColorSwatch colorHighlight = default(ColorSwatch);
		Label label1 = default(Label);
		CheckEdit chkEnabled = default(CheckEdit);
		CheckEdit chkShowHint = default(CheckEdit);
		SpinEdit seHintDelay = default(SpinEdit);
		Label label2 = default(Label);
		CheckEdit rbnAtRight = default(CheckEdit);
		CheckEdit rbnOverName = default(CheckEdit);
		Label label3 = default(Label);
		Label label4 = default(Label);
		CheckEdit cbDropMarker = default(CheckEdit);
		CheckEdit chkShowMemberCode = default(CheckEdit);
		CheckEdit chkNavigateToDeclaration;

		protected override void Initialize() {
			base.Initialize();
		}
		public static string GetCategory() {
			return @"Editor\Navigation";
		}
		public static string GetPageName() {
			return "Click Identifier";
		}
		/// <summary>
		/// Hint-related controls follow chkShowHint alone, but member code needs both boxes: with
		/// Enabled checked and ShowHint unchecked, true &amp; false leaves chkShowMemberCode
		/// disabled.
		/// </summary>
		void ShowHintToggle() {
			bool value = chkShowHint.Checked;
			seHintDelay.Enabled = value;
			rbnAtRight.Enabled = value;
			rbnOverName.Enabled = value;
			chkShowMemberCode.Enabled = (chkEnabled.Checked & value);
		}
		/// <summary>
		/// Repeats the member-code rule from ShowHintToggle, so chkShowMemberCode ends up right
		/// whichever of the two toggles runs last.
		/// </summary>
		void EnabledToggle() {
			bool value = chkEnabled.Checked;
			colorHighlight.Enabled = value;
			chkShowHint.Enabled = value;
			label1.Enabled = value;
			cbDropMarker.Enabled = value;
			chkShowMemberCode.Enabled = value && chkShowHint.Checked;
			chkNavigateToDeclaration.Enabled = value;
		}
		/// <summary>
		/// LoadSettings runs first so the ClickWordOptions properties hold stored values before
		/// they are copied into the controls. The explicit toggle calls at the end set the enabled
		/// states even when no Checked value changed and so no CheckedChanged event fired.
		/// </summary>
		void OnPreparePage() {
			ClickWordOptions.LoadSettings();
			colorHighlight.Color = ClickWordOptions.OverlayColor;
			chkEnabled.Checked = ClickWordOptions.IsEnabled;
			chkShowHint.Checked = ClickWordOptions.ShowHint;
			chkShowMemberCode.Checked = ClickWordOptions.ShowMemberCode;
			cbDropMarker.Checked = ClickWordOptions.DropMarker;
			chkNavigateToDeclaration.Checked = ClickWordOptions.NavigateToDeclaration;
			EnabledToggle();
			ShowHintToggle();
		}
		protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea) {
			OnPreparePage();
		}
		private void chkShowHint_CheckedChanged(System.Object sender, System.EventArgs e) {
			ShowHintToggle();
		}
		/// <summary>
		/// Six values go under the "Options" section, and these key names are the ones a reader of
		/// this storage must use.
		/// </summary>
		private void OptClickWord_CommitChanges(System.Object sender, OptionsPageStorageEventArgs ea) {
			DecoupledStorage storage = ea.Storage;
			storage.WriteColor("Options", "OverlayColor", colorHighlight.Color);
			storage.WriteBoolean("Options", "IsEnabled", chkEnabled.Checked);
			storage.WriteBoolean("Options", "ShowHint", chkShowHint.Checked);
			storage.WriteBoolean("Options", "DropMarker", cbDropMarker.Checked);
			storage.WriteBoolean("Options", "ShowMemberCode", chkShowMemberCode.Checked);
			storage.WriteBoolean("Options", "NavigateToDeclaration", chkNavigateToDeclaration.Checked);
		}
		/// <summary>
		/// Only the controls change here, and nothing is stored until CommitChanges runs.
		/// </summary>
		private void OptClickWord_RestoreDefaults(System.Object sender, OptionsPageEventArgs ea) {
			colorHighlight.Color = System.Drawing.Color.FromArgb(129, 37, 233);
			chkEnabled.Checked = false;
			chkShowHint.Checked = false;
			chkShowMemberCode.Checked = false;
			cbDropMarker.Checked = true;
			chkNavigateToDeclaration.Checked = true;
		}
		private void OptClickWord_PreparePage(System.Object sender, OptionsPageStorageEventArgs ea) {
			OnPreparePage();
		}
		private void chkEnabled_CheckedChanged(System.Object sender, System.EventArgs e) {
			EnabledToggle();
		}
		public OptClickWord() {
			InitializeComponent();
		}
		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent() {
			this.colorHighlight = new DevExpress.CodeRush.UserControls.ColorSwatch();
			this.label1 = new System.Windows.Forms.Label();
			this.chkEnabled = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkShowHint = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.seHintDelay = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
			this.label2 = new System.Windows.Forms.Label();
			this.rbnAtRight = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.rbnOverName = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.cbDropMarker = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkShowMemberCode = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkNavigateToDeclaration = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.colorHighlight.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkEnabled.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkShowHint.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.seHintDelay.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbnAtRight.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbnOverName.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cbDropMarker.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkShowMemberCode.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkNavigateToDeclaration.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// colorHighlight
			// 
			this.colorHighlight.Color = System.Drawing.Color.Green;
			this.colorHighlight.Cursor = System.Windows.Forms.Cursors.Hand;
			this.colorHighlight.DropDownOnMouseHover = false;
			this.colorHighlight.InternalCloseOnLostFocus = true;
			this.colorHighlight.InternalCloseOnOuterMouseClick = true;
			this.colorHighlight.Location = new System.Drawing.Point(107, 45);
			this.colorHighlight.Name = "colorHighlight";
			this.colorHighlight.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.colorHighlight.Properties.PopupSizeable = false;
			this.colorHighlight.Properties.ShowPopupCloseButton = false;
			this.colorHighlight.ShowColorName = false;
			this.colorHighlight.Size = new System.Drawing.Size(152, 20);
			this.colorHighlight.TabIndex = 2;
			this.colorHighlight.ToolTip = null;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(15, 45);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(75, 13);
			this.label1.TabIndex = 2;
			this.label1.Text = "&Overlay color:";
			// 
			// chkEnabled
			// 
			this.chkEnabled.Location = new System.Drawing.Point(17, 14);
			this.chkEnabled.Name = "chkEnabled";
			this.chkEnabled.Properties.Caption = "&Enabled";
			this.chkEnabled.Size = new System.Drawing.Size(75, 18);
			this.chkEnabled.TabIndex = 1;
			this.chkEnabled.CheckedChanged += new System.EventHandler(this.chkEnabled_CheckedChanged);
			// 
			// chkShowHint
			// 
			this.chkShowHint.Location = new System.Drawing.Point(17, 120);
			this.chkShowHint.Name = "chkShowHint";
			this.chkShowHint.Properties.Caption = "Show declaration signature preview hint";
			this.chkShowHint.Size = new System.Drawing.Size(372, 18);
			this.chkShowHint.TabIndex = 4;
			this.chkShowHint.CheckedChanged += new System.EventHandler(this.chkShowHint_CheckedChanged);
			// 
			// seHintDelay
			// 
			this.seHintDelay.EditValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.seHintDelay.Location = new System.Drawing.Point(107, 178);
			this.seHintDelay.Name = "seHintDelay";
			this.seHintDelay.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
			this.seHintDelay.Properties.Increment = new decimal(new int[] {
            10,
            0,
            0,
            0});
			this.seHintDelay.Properties.IsFloatValue = false;
			this.seHintDelay.Properties.Mask.EditMask = "N00";
			this.seHintDelay.Properties.MaxValue = new decimal(new int[] {
            5000,
            0,
            0,
            0});
			this.seHintDelay.Properties.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.seHintDelay.Size = new System.Drawing.Size(57, 20);
			this.seHintDelay.TabIndex = 5;
			this.seHintDelay.Visible = false;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(38, 185);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(55, 13);
			this.label2.TabIndex = 6;
			this.label2.Text = "Hint delay";
			this.label2.Visible = false;
			// 
			// rbnAtRight
			// 
			this.rbnAtRight.Location = new System.Drawing.Point(62, 265);
			this.rbnAtRight.Name = "rbnAtRight";
			this.rbnAtRight.Properties.Caption = "at right of name";
			this.rbnAtRight.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
			this.rbnAtRight.Properties.RadioGroupIndex = 1;
			this.rbnAtRight.Size = new System.Drawing.Size(240, 18);
			this.rbnAtRight.TabIndex = 7;
			this.rbnAtRight.TabStop = false;
			this.rbnAtRight.Visible = false;
			// 
			// rbnOverName
			// 
			this.rbnOverName.Location = new System.Drawing.Point(62, 238);
			this.rbnOverName.Name = "rbnOverName";
			this.rbnOverName.Properties.Caption = "over name";
			this.rbnOverName.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
			this.rbnOverName.Properties.RadioGroupIndex = 1;
			this.rbnOverName.Size = new System.Drawing.Size(240, 18);
			this.rbnOverName.TabIndex = 6;
			this.rbnOverName.TabStop = false;
			this.rbnOverName.Visible = false;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(38, 212);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(70, 13);
			this.label3.TabIndex = 9;
			this.label3.Text = "Hint position:";
			this.label3.Visible = false;
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(170, 185);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(24, 13);
			this.label4.TabIndex = 10;
			this.label4.Text = "ms.";
			this.label4.Visible = false;
			// 
			// cbDropMarker
			// 
			this.cbDropMarker.EditValue = true;
			this.cbDropMarker.Location = new System.Drawing.Point(17, 98);
			this.cbDropMarker.Name = "cbDropMarker";
			this.cbDropMarker.Properties.Caption = "&Drop marker at source location";
			this.cbDropMarker.Size = new System.Drawing.Size(372, 18);
			this.cbDropMarker.TabIndex = 3;
			// 
			// chkShowMemberCode
			// 
			this.chkShowMemberCode.Location = new System.Drawing.Point(17, 142);
			this.chkShowMemberCode.Name = "chkShowMemberCode";
			this.chkShowMemberCode.Properties.Caption = "Show member declaration code, if any";
			this.chkShowMemberCode.Size = new System.Drawing.Size(372, 18);
			this.chkShowMemberCode.TabIndex = 11;
			// 
			// chkNavigateToDeclaration
			// 
			this.chkNavigateToDeclaration.Location = new System.Drawing.Point(17, 76);
			this.chkNavigateToDeclaration.Name = "chkNavigateToDeclaration";
			this.chkNavigateToDeclaration.Properties.Caption = "Navigate to declaration by a mouse click";
			this.chkNavigateToDeclaration.Size = new System.Drawing.Size(372, 18);
			this.chkNavigateToDeclaration.TabIndex = 12;
			// 
			// OptClickWord
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.chkNavigateToDeclaration);
			this.Controls.Add(this.chkShowMemberCode);
			this.Controls.Add(this.cbDropMarker);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.rbnOverName);
			this.Controls.Add(this.rbnAtRight);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.seHintDelay);
			this.Controls.Add(this.chkShowHint);
			this.Controls.Add(this.chkEnabled);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.colorHighlight);
			this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.Name = "OptClickWord";
			this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptClickWord_CommitChanges);
			this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptClickWord_PreparePage);
			this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptClickWord_RestoreDefaults);
			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.colorHighlight.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkEnabled.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkShowHint.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.seHintDelay.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbnAtRight.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbnOverName.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cbDropMarker.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkShowMemberCode.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkNavigateToDeclaration.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		/// <summary>
		/// Opens storage for "Editor\Navigation" and "Click Identifier", the same pair the page
		/// reports through Category and PageName.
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
		/// Joins the two parts into "Editor\Navigation\Click Identifier", which Show passes to the
		/// "Options" command to open this page.
		/// </summary>
		public static string FullPath {
			get { return GetCategory() + @"\" + GetPageName(); }
		}
		public static void Show() {
			CodeRush.Command.Execute("Options", FullPath);
		}
	}
}
