/*
 * Provides the options page for the right margin line, keeping one MarginLineSettings object as
 * the working copy behind its controls. When the page is prepared or options change, the settings
 * are loaded from storage and pushed into the controls by UpdateControls. On commit,
 * UpdateSettings pulls the control values back and the settings are saved. Any control change
 * refreshes the preview label, and its paint handler calls UpdateSettings before drawing, so every
 * repaint also syncs the settings. A hidden quick-setting checkbox reads and writes only the
 * Enabled flag, straight to storage.
 */
using System;
using System.Windows.Forms;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.CodeRush.VSCore;
using DevExpress.CodeRush.UserControls;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
using System.Drawing;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using DevExpress.ZenmeRix.Controls.Data;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.CodeRush.PlugInCore;
using System.Diagnostics.Contracts;
using EnvDTE;
using DevExpress.CodeRush.Extensions;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;

namespace CR_RightMarginLine {
	#region Right margin option page

	[QuickSettingsSupportedAttribute]
	public class OptRightMarginLine : OptionsPage, IColorSamplePreviewProvider {
		/// <summary>
		/// Wired to chkEnabled_CheckedChanged only, so toggling it enables or disables the other
		/// controls without repainting the preview.
		/// </summary>
		DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkEnabled;
		DevExpress.CodeRush.UserControls.ColorSettingSwatch cswLineColor;
		DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblLineColor;
		DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblMarginLineColumn;
		/// <summary>
		/// Integer spin editor ranging from 1 to 10000 in steps of 10; it has no change handler and
		/// the preview line is drawn at the label centre whatever its value.
		/// </summary>
		DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit seMarginColumn;
		DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblOpacity;
		DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblPreview;
		DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblLinePreview;
		/// <summary>
		/// Ranges from 5 to 255, and UpdateSettings copies its value unchanged into
		/// Settings.Opacity.
		/// </summary>
		DevExpress.ZenmeRix.Controls.XtraEditors.TrackBarControl trkLineOpacity;
		DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbDash;
		DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbDashDot;
		DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbDot;
		DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblDashStyle;
		Panel pnlDashStyle;
		DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbnSolid;
		DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblOpaque;
		DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblTransparent;
		DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblLineWidth;
		DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit seLineWidth;
		/// <summary>
		/// Hidden on this page; InitializeQuickSettingProvider hands it to the quick-setting
		/// provider as the control that shows the setting.
		/// </summary>
		DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkQuickEnable;

		public OptRightMarginLine() {
			InitializeComponent();
		}
		protected override void Initialize() {
			base.Initialize();
			InitializeQuickSettingProvider();
		}
		public static string GetCategory() {
			return "Editor\\Painting";
		}
		public static string GetPageName() {
			return "Right Margin Line";
		}
		/// <summary>
		/// Each access fetches a new storage for this page's category and name; callers elsewhere
		/// dispose storages with using.
		/// </summary>
		public static DecoupledStorage Storage { get { return CodeRush.Options.GetStorage(GetCategory(), GetPageName()); } }
		public override string Category { get { return GetCategory(); } }
		public override string PageName { get { return GetPageName(); } }
		/// <summary>
		/// The four line-style radio buttons share RadioGroupIndex 0, so checking one clears the
		/// rest, and Solid starts checked.
		/// </summary>
		private void InitializeComponent() {
			this.chkEnabled = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.cswLineColor = new DevExpress.CodeRush.UserControls.ColorSettingSwatch();
			this.lblLineColor = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.lblMarginLineColumn = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.seMarginColumn = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
			this.lblOpacity = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.lblPreview = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.lblLinePreview = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.lblOpaque = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.lblTransparent = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.trkLineOpacity = new DevExpress.ZenmeRix.Controls.XtraEditors.TrackBarControl();
			this.rbDash = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.rbDashDot = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.rbDot = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.lblDashStyle = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.pnlDashStyle = new System.Windows.Forms.Panel();
			this.rbnSolid = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.lblLineWidth = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.seLineWidth = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
			this.chkQuickEnable = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			((System.ComponentModel.ISupportInitialize)(this.chkEnabled.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cswLineColor)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cswLineColor.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.seMarginColumn.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.trkLineOpacity)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.trkLineOpacity.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbDash.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbDashDot.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbDot.Properties)).BeginInit();
			this.pnlDashStyle.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.rbnSolid.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.seLineWidth.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkQuickEnable.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// chkEnabled
			// 
			this.chkEnabled.Location = new System.Drawing.Point(8, 8);
			this.chkEnabled.Name = "chkEnabled";
			this.chkEnabled.Properties.Caption = "&Enabled";
			this.chkEnabled.Size = new System.Drawing.Size(248, 18);
			this.chkEnabled.TabIndex = 0;
			this.chkEnabled.CheckedChanged += new System.EventHandler(this.chkEnabled_CheckedChanged);
			// 
			// cswLineColor
			// 
			this.cswLineColor.BindingGroup = "Right Margin Line";
			this.cswLineColor.BindingSetting = "Line Color";
			this.cswLineColor.Color = System.Drawing.SystemColors.Control;
			this.cswLineColor.Cursor = System.Windows.Forms.Cursors.Hand;
			this.cswLineColor.DropDownOnMouseHover = false;
			this.cswLineColor.EditValue = "colorSwatch1";
			this.cswLineColor.InternalCloseOnLostFocus = true;
			this.cswLineColor.InternalCloseOnOuterMouseClick = true;
			this.cswLineColor.Location = new System.Drawing.Point(108, 76);
			this.cswLineColor.Name = "cswLineColor";
			this.cswLineColor.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cswLineColor.Properties.PopupSizeable = false;
			this.cswLineColor.Properties.ShowPopupCloseButton = false;
			this.cswLineColor.ShowColorName = false;
			this.cswLineColor.Size = new System.Drawing.Size(152, 20);
			this.cswLineColor.TabIndex = 4;
			this.cswLineColor.ToolTip = null;
			this.cswLineColor.ColorChange += new System.EventHandler(this.ehControlsChanged);
			// 
			// lblLineColor
			// 
			this.lblLineColor.Location = new System.Drawing.Point(16, 80);
			this.lblLineColor.Name = "lblLineColor";
			this.lblLineColor.Size = new System.Drawing.Size(49, 13);
			this.lblLineColor.TabIndex = 3;
			this.lblLineColor.Text = "Line color:";
			// 
			// lblMarginLineColumn
			// 
			this.lblMarginLineColumn.Location = new System.Drawing.Point(16, 48);
			this.lblMarginLineColumn.Name = "lblMarginLineColumn";
			this.lblMarginLineColumn.Size = new System.Drawing.Size(39, 13);
			this.lblMarginLineColumn.TabIndex = 1;
			this.lblMarginLineColumn.Text = "Column:";
			// 
			// seMarginColumn
			// 
			this.seMarginColumn.EditValue = new decimal(new int[] {
            20,
            0,
            0,
            0});
			this.seMarginColumn.Location = new System.Drawing.Point(108, 44);
			this.seMarginColumn.Name = "seMarginColumn";
			this.seMarginColumn.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
			this.seMarginColumn.Properties.Increment = new decimal(new int[] {
            10,
            0,
            0,
            0});
			this.seMarginColumn.Properties.IsFloatValue = false;
			this.seMarginColumn.Properties.Mask.EditMask = "n0";
			this.seMarginColumn.Properties.MaxValue = new decimal(new int[] {
            10000,
            0,
            0,
            0});
			this.seMarginColumn.Properties.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.seMarginColumn.Size = new System.Drawing.Size(48, 20);
			this.seMarginColumn.TabIndex = 2;
			// 
			// lblOpacity
			// 
			this.lblOpacity.Location = new System.Drawing.Point(16, 109);
			this.lblOpacity.Name = "lblOpacity";
			this.lblOpacity.Size = new System.Drawing.Size(61, 13);
			this.lblOpacity.TabIndex = 5;
			this.lblOpacity.Text = "Line opacity:";
			// 
			// lblPreview
			// 
			this.lblPreview.Location = new System.Drawing.Point(16, 352);
			this.lblPreview.Name = "lblPreview";
			this.lblPreview.Size = new System.Drawing.Size(42, 13);
			this.lblPreview.TabIndex = 13;
			this.lblPreview.Text = "Preview:";
			// 
			// lblLinePreview
			// 
			this.lblLinePreview.Appearance.BackColor = System.Drawing.SystemColors.Window;
			this.lblLinePreview.Appearance.ForeColor = System.Drawing.SystemColors.Window;
			this.lblLinePreview.AutoSizeMode = DevExpress.ZenmeRix.Controls.XtraEditors.LabelAutoSizeMode.Vertical;
			this.lblLinePreview.Location = new System.Drawing.Point(100, 352);
			this.lblLinePreview.Name = "lblLinePreview";
			this.lblLinePreview.Size = new System.Drawing.Size(65, 106);
			this.lblLinePreview.TabIndex = 14;
			this.lblLinePreview.Paint += new System.Windows.Forms.PaintEventHandler(this.lblLinePreview_Paint);
			// 
			// lblOpaque
			// 
			this.lblOpaque.Appearance.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblOpaque.Location = new System.Drawing.Point(240, 160);
			this.lblOpaque.Name = "lblOpaque";
			this.lblOpaque.Size = new System.Drawing.Size(36, 13);
			this.lblOpaque.TabIndex = 8;
			this.lblOpaque.Text = "opaque";
			// 
			// lblTransparent
			// 
			this.lblTransparent.Appearance.ForeColor = System.Drawing.SystemColors.ControlDark;
			this.lblTransparent.Location = new System.Drawing.Point(108, 160);
			this.lblTransparent.Name = "lblTransparent";
			this.lblTransparent.Size = new System.Drawing.Size(57, 13);
			this.lblTransparent.TabIndex = 7;
			this.lblTransparent.Text = "transparent";
			// 
			// trkLineOpacity
			// 
			this.trkLineOpacity.EditValue = 10;
			this.trkLineOpacity.Location = new System.Drawing.Point(104, 108);
			this.trkLineOpacity.Name = "trkLineOpacity";
			this.trkLineOpacity.Properties.AllowFocused = false;
			this.trkLineOpacity.Properties.Maximum = 255;
			this.trkLineOpacity.Properties.Minimum = 5;
			this.trkLineOpacity.Properties.TickFrequency = 50;
			this.trkLineOpacity.Size = new System.Drawing.Size(181, 45);
			this.trkLineOpacity.TabIndex = 6;
			this.trkLineOpacity.Value = 10;
			this.trkLineOpacity.ValueChanged += new System.EventHandler(this.ehControlsChanged);
			// 
			// rbDash
			// 
			this.rbDash.Location = new System.Drawing.Point(12, 36);
			this.rbDash.Name = "rbDash";
			this.rbDash.Properties.Caption = "Dash";
			this.rbDash.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
			this.rbDash.Properties.RadioGroupIndex = 0;
			this.rbDash.Size = new System.Drawing.Size(152, 18);
			this.rbDash.TabIndex = 1;
			this.rbDash.TabStop = false;
			this.rbDash.CheckedChanged += new System.EventHandler(this.ehControlsChanged);
			// 
			// rbDashDot
			// 
			this.rbDashDot.Location = new System.Drawing.Point(12, 64);
			this.rbDashDot.Name = "rbDashDot";
			this.rbDashDot.Properties.Caption = "Dash dot";
			this.rbDashDot.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
			this.rbDashDot.Properties.RadioGroupIndex = 0;
			this.rbDashDot.Size = new System.Drawing.Size(152, 18);
			this.rbDashDot.TabIndex = 2;
			this.rbDashDot.TabStop = false;
			this.rbDashDot.CheckedChanged += new System.EventHandler(this.ehControlsChanged);
			// 
			// rbDot
			// 
			this.rbDot.Location = new System.Drawing.Point(12, 92);
			this.rbDot.Name = "rbDot";
			this.rbDot.Properties.Caption = "Dot";
			this.rbDot.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
			this.rbDot.Properties.RadioGroupIndex = 0;
			this.rbDot.Size = new System.Drawing.Size(96, 18);
			this.rbDot.TabIndex = 3;
			this.rbDot.TabStop = false;
			this.rbDot.CheckedChanged += new System.EventHandler(this.ehControlsChanged);
			// 
			// lblDashStyle
			// 
			this.lblDashStyle.Location = new System.Drawing.Point(16, 192);
			this.lblDashStyle.Name = "lblDashStyle";
			this.lblDashStyle.Size = new System.Drawing.Size(49, 13);
			this.lblDashStyle.TabIndex = 9;
			this.lblDashStyle.Text = "Line style:";
			// 
			// pnlDashStyle
			// 
			this.pnlDashStyle.Controls.Add(this.rbnSolid);
			this.pnlDashStyle.Controls.Add(this.rbDashDot);
			this.pnlDashStyle.Controls.Add(this.rbDot);
			this.pnlDashStyle.Controls.Add(this.rbDash);
			this.pnlDashStyle.Location = new System.Drawing.Point(100, 184);
			this.pnlDashStyle.Name = "pnlDashStyle";
			this.pnlDashStyle.Size = new System.Drawing.Size(184, 120);
			this.pnlDashStyle.TabIndex = 10;
			// 
			// rbnSolid
			// 
			this.rbnSolid.EditValue = true;
			this.rbnSolid.Location = new System.Drawing.Point(12, 8);
			this.rbnSolid.Name = "rbnSolid";
			this.rbnSolid.Properties.Caption = "Solid";
			this.rbnSolid.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
			this.rbnSolid.Properties.RadioGroupIndex = 0;
			this.rbnSolid.Size = new System.Drawing.Size(152, 18);
			this.rbnSolid.TabIndex = 0;
			this.rbnSolid.CheckedChanged += new System.EventHandler(this.ehControlsChanged);
			// 
			// lblLineWidth
			// 
			this.lblLineWidth.Location = new System.Drawing.Point(16, 319);
			this.lblLineWidth.Name = "lblLineWidth";
			this.lblLineWidth.Size = new System.Drawing.Size(52, 13);
			this.lblLineWidth.TabIndex = 11;
			this.lblLineWidth.Text = "Line width:";
			// 
			// seLineWidth
			// 
			this.seLineWidth.EditValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.seLineWidth.Location = new System.Drawing.Point(108, 316);
			this.seLineWidth.Name = "seLineWidth";
			this.seLineWidth.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
			this.seLineWidth.Properties.IsFloatValue = false;
			this.seLineWidth.Properties.Mask.EditMask = "n0";
			this.seLineWidth.Properties.MaxValue = new decimal(new int[] {
            64,
            0,
            0,
            0});
			this.seLineWidth.Properties.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.seLineWidth.Size = new System.Drawing.Size(48, 20);
			this.seLineWidth.TabIndex = 12;
			this.seLineWidth.EditValueChanged += new System.EventHandler(this.ehControlsChanged);
			// 
			// chkQuickEnable
			// 
			this.chkQuickEnable.Location = new System.Drawing.Point(338, 248);
			this.chkQuickEnable.Name = "chkQuickEnable";
			this.chkQuickEnable.Properties.Caption = "Right margin line";
			this.chkQuickEnable.Size = new System.Drawing.Size(105, 18);
			this.chkQuickEnable.TabIndex = 15;
			this.chkQuickEnable.Visible = false;
			// 
			// OptRightMarginLine
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Controls.Add(this.chkQuickEnable);
			this.Controls.Add(this.seLineWidth);
			this.Controls.Add(this.lblLineWidth);
			this.Controls.Add(this.pnlDashStyle);
			this.Controls.Add(this.lblDashStyle);
			this.Controls.Add(this.lblOpaque);
			this.Controls.Add(this.lblTransparent);
			this.Controls.Add(this.trkLineOpacity);
			this.Controls.Add(this.lblLinePreview);
			this.Controls.Add(this.lblPreview);
			this.Controls.Add(this.lblOpacity);
			this.Controls.Add(this.seMarginColumn);
			this.Controls.Add(this.lblMarginLineColumn);
			this.Controls.Add(this.lblLineColor);
			this.Controls.Add(this.cswLineColor);
			this.Controls.Add(this.chkEnabled);
			this.Name = "OptRightMarginLine";
			this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptRightMarginLine_CommitChanges);
			this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptRightMarginLine_PreparePage);
			this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptRightMarginLine_RestoreDefaults);
			((System.ComponentModel.ISupportInitialize)(this.chkEnabled.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cswLineColor.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cswLineColor)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.seMarginColumn.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.trkLineOpacity.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.trkLineOpacity)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbDash.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbDashDot.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbDot.Properties)).EndInit();
			this.pnlDashStyle.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.rbnSolid.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.seLineWidth.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkQuickEnable.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);
		}

		private void InitializeQuickSettingProvider() {
			QuickSettingProvider = new OptionsPageQuickSettingProvider();
			QuickSettingProvider.SettingVisualizer = chkQuickEnable;
			QuickSettingProvider.PrepareControls += ehPrepareQuickSettingControls;
			QuickSettingProvider.CommitChanges += ehQuickSettingProviderCommitChanges;
			QuickSettingProvider.RestoreDefaults += ehQuickSettingProviderRestoreDefaults;
			QuickSettingProvider.Category = "Visualize";
			QuickSettingProvider.Index = 7;
		}

		/// <summary>
		/// Resets a freshly loaded copy only to read the default Enabled value into the checkbox;
		/// nothing is saved here.
		/// </summary>
		private void ehQuickSettingProviderRestoreDefaults(object sender, QuickSettingProviderRestoreDefaultsEventArgs args) {
			DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit cb = GetQuickSettingEnabledCheckBox(args.Visualizer);
			if (cb == null)
				return;
			using (DecoupledStorage storage = CodeRush.Options.GetStorage(this)) {
				MarginLineSettings settings = MarginLineSettings.LoadFrom(storage);
				settings.ResetToDefaults();
				cb.Checked = settings.Enabled;
			}
		}

		/// <summary>
		/// Returns null when the visualizer is not a CheckEdit, and each caller then returns
		/// without doing anything.
		/// </summary>
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit GetQuickSettingEnabledCheckBox(Control rootControl) {
			return rootControl as DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit;
		}
		private void ehQuickSettingProviderCommitChanges(object sender, QuickSettingProviderCommitChangesEventArgs args)
		{
			DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit cb = GetQuickSettingEnabledCheckBox(args.Visualizer);
			if (cb == null)
				return;
			bool newValue = cb.Checked;
			// Loads the full settings and changes only Enabled before saving, so the other stored
			// values are kept; the page is then reloaded by its FullName.
			using (DecoupledStorage storage = CodeRush.Options.GetStorage(this)) {
				MarginLineSettings settings = MarginLineSettings.LoadFrom(storage);
				settings.Enabled = newValue;
				settings.Save(storage);
			}
			CodeRush.Options.Reload(FullName);
		}

		private void ehPrepareQuickSettingControls(object sender, EventArgs e) {
			using (DecoupledStorage storage = CodeRush.Options.GetStorage(this)) {
				MarginLineSettings settings = MarginLineSettings.LoadFrom(storage);
				chkQuickEnable.Checked = settings.Enabled;
			}
		}

		/// <summary>
		/// Created lazily and shared by loading, painting, committing and restoring.
		/// </summary>
		MarginLineSettings _Settings;
		MarginLineSettings Settings { 
			get {
				if (_Settings == null)
					_Settings = new MarginLineSettings();
				return _Settings; }
		}
		/// <summary>
		/// Writing a control in UpdateControls fires ehControlsChanged, which repaints
		/// synchronously and calls UpdateSettings. Without this flag, setting the opacity would
		/// copy the still-old radio buttons into Settings.DashStyle before SetDashStyle reads it.
		/// </summary>
		bool _UpdatingInternally;

		#region GetDashStyle, SetDashStyle
		/// <summary>
		/// Checked in the order Dash, DashDot, Dot; if none of them is checked the result is Solid.
		/// </summary>
		private DashStyle GetDashStyle() {
			if (rbDash.Checked)
				return DashStyle.Dash;
			else if (rbDashDot.Checked)
				return DashStyle.DashDot;
			else if (rbDot.Checked)
				return DashStyle.Dot;
			else
				return DashStyle.Solid;
		}
		/// <summary>
		/// Any other style value, such as DashDotDot or Custom, checks Solid.
		/// </summary>
		private void SetDashStyle(DashStyle style) {
			if (style == DashStyle.Dash)
				rbDash.Checked = true;
			else if (style == DashStyle.DashDot)
				rbDashDot.Checked = true;
			else if (style == DashStyle.Dot)
				rbDot.Checked = true;
			else
				rbnSolid.Checked = true;
		}
		#endregion
		#region GetInt32FromDecimal
		/// <summary>
		/// Convert.ToInt32 rounds a decimal to the nearest integer with ties going to even (2.5
		/// gives 2), and a null value gives 0.
		/// </summary>
		private int GetInt32FromDecimal(object value) {
			return Convert.ToInt32(value);
		}
		#endregion
		#region UpdateSettings, UpdateControls
		/// <summary>
		/// Does nothing while UpdateControls is writing the controls; otherwise it also updates the
		/// enabled state to match the checkbox.
		/// </summary>
		public void UpdateSettings() {
			if (_UpdatingInternally)
				return;
			Settings.Enabled = chkEnabled.Checked;
			Settings.MarginColumn = GetInt32FromDecimal(seMarginColumn.EditValue);
			Settings.LineWidth = GetInt32FromDecimal(seLineWidth.EditValue);
			Settings.Opacity = trkLineOpacity.Value;
			Settings.DashStyle = GetDashStyle();
			EnableControls(Settings.Enabled);
		}
		public void UpdateControls() {
			_UpdatingInternally = true;
			try {
				seMarginColumn.EditValue = Settings.MarginColumn;
				seLineWidth.EditValue = Settings.LineWidth;
				trkLineOpacity.Value = Settings.Opacity;
				SetDashStyle(Settings.DashStyle);
				EnableControls(Settings.Enabled);
				// Set last, once the other values are in place; changing it fires
				// chkEnabled_CheckedChanged, which calls EnableControls again.
				chkEnabled.Checked = Settings.Enabled;
			}
			finally {
				_UpdatingInternally = false;
			}
			EnableControls(Settings.Enabled);
		}
		#endregion
		#region PaintPreview
		/// <summary>
		/// Because UpdateSettings runs first, the preview always draws the current control values
		/// rather than the last stored ones.
		/// </summary>
		private void PaintPreview(Color lineColor, LabelControl previewControl, PaintEventArgs e) {
			UpdateSettings();
			using (MarginLinePainter painter = new MarginLinePainter(Settings, lineColor)) {
				e.Graphics.SmoothingMode = SmoothingMode.None;
				// Draws a vertical line at the horizontal centre, 10 pixels in from top and
				// bottom; for the 65 by 106 label that is x 32, from y 10 to y 96.
				int x = previewControl.Width / 2;
				Point from = new Point(x, 10);
				Point to = new Point(x, previewControl.Height - 10);
				painter.Paint(e.Graphics, from, to);
			}
		}
		#endregion
		#region Events
		#region OptRightMarginLine_PreparePage
		private void OptRightMarginLine_PreparePage(object sender, OptionsPageStorageEventArgs ea)
		{
			OnPreparePage(ea);
		}

		private void OnPreparePage(OptionsPageStorageEventArgs ea)
		{
			// The storage comes from the event arguments and is disposed as soon as it has been
			// read.
			using (DecoupledStorage storage = ea.Storage) {
				Settings.Load(storage);
			}
			UpdateControls();
			// Paints the preview on the editor's background colour so it looks as it would in the
			// editor.
			lblLinePreview.BackColor = CodeRush.VSSettings.BackgroundColor;
		}

		#region HandleOptionsChanged (overridden)
		/// <summary>
		/// An outside change to the options reloads the page exactly as preparing it does.
		/// </summary>
		protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea)
		{
			OnPreparePage(ea);
		}
		#endregion

		#endregion
		#region OptRightMarginLine_CommitChanges
		private void OptRightMarginLine_CommitChanges(object sender, OptionsPageStorageEventArgs ea){
			// Captures any control changes that no repaint has copied into Settings yet.
			UpdateSettings();
			using (DecoupledStorage storage = ea.Storage) {
				Settings.Save(storage);
			}
		}
		#endregion
		#region OptRightMarginLine_RestoreDefaults
		/// <summary>
		/// Only the working copy and the controls are reset; storage changes on the next commit.
		/// </summary>
		private void OptRightMarginLine_RestoreDefaults(object sender, OptionsPageEventArgs ea) {
			Settings.ResetToDefaults();
			UpdateControls();
		}
		#endregion
		#region lblLinePreview_Paint
		private void lblLinePreview_Paint(object sender, PaintEventArgs e) {
			// The colour comes from the swatch and goes to the painter separately from Settings.
			PaintPreview(cswLineColor.Color, lblLinePreview, e);
		}
		#endregion
		#region ehControlsChanged
		private void ehControlsChanged(object sender, EventArgs e) {
			lblLinePreview.Refresh();
		}
		#endregion
		#region EnableControls
		/// <summary>
		/// chkEnabled is left out so the user can always turn the line back on.
		/// </summary>
		private void EnableControls(bool shouldEnabled) {
			cswLineColor.Enabled = shouldEnabled;
			lblLineColor.Enabled = shouldEnabled;
			lblMarginLineColumn.Enabled = shouldEnabled;
			seMarginColumn.Enabled = shouldEnabled;
			lblOpacity.Enabled = shouldEnabled;
			lblPreview.Enabled = shouldEnabled;
			lblLinePreview.Enabled = shouldEnabled;
			trkLineOpacity.Enabled = shouldEnabled;
			rbDash.Enabled = shouldEnabled;
			rbDashDot.Enabled = shouldEnabled;
			rbDot.Enabled = shouldEnabled;
			lblDashStyle.Enabled = shouldEnabled;
			pnlDashStyle.Enabled = shouldEnabled;
			rbnSolid.Enabled = shouldEnabled;
			lblOpaque.Enabled = shouldEnabled;
			lblTransparent.Enabled = shouldEnabled;
			lblLineWidth.Enabled = shouldEnabled;
			seLineWidth.Enabled = shouldEnabled;
		}
		#endregion

		#region chkEnabled_CheckedChanged
		private void chkEnabled_CheckedChanged(object sender, EventArgs e) {
			EnableControls(chkEnabled.Checked);
		}

		#endregion
		#endregion
		#region IColorSamplePreviewProvider members
		/// <summary>
		/// Returns null for a null setting. The label's paint handler uses the setting's colour at
		/// each paint, while the dash style, width and opacity come from this page's controls
		/// through PaintPreview.
		/// </summary>
		public Control GetPreview(ColorSetting setting) {
			if (setting == null)
				return null;
			LabelControl preview = new LabelControl();
			preview.Appearance.BackColor = SystemColors.Window;
			preview.Appearance.ForeColor = SystemColors.Window;
			preview.AutoSizeMode = LabelAutoSizeMode.Vertical;
			preview.Name = "lblLinePreview";
			preview.Size = new Size(65, 106);
			preview.Paint += (sender, e) => PaintPreview(setting.Color, preview, e);
			return preview;
		}
		#endregion IColorSamplePreviewProvider members
	}
	#endregion - Right margin option page
}
