/*
 * An options page edits the settings for large on-screen feedback messages: duration, maximum
 * size, opacity, rotation angle, font, style and an enabled switch, plus two color swatches bound
 * to named settings. PreparePage and HandleOptionsChanged both call Reload, which fills the
 * editors from page storage and uses the live hint settings as defaults for missing keys.
 * CommitChanges writes the editor values back to that storage. The Test button copies the editor
 * values into the live hint settings and shows a sample message, after backing up the originals
 * the first time, and CancelChanges puts that backup back. The font list is filled lazily on the
 * first dropdown after each reload.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace TelraTia
{
	#region OptBillboardHinting
	[DevExpress.CodeRush.Core.UserLevel(DevExpress.CodeRush.Core.UserLevel.NewUser)]
	public class OptBillboardHinting : DevExpress.CodeRush.Core.OptionsPage
	{
		#region Fields
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkEnabled;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblFillColor;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblBorderColor;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblOpacity;
		private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnSample;
		private DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit edtDuration;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblDuration;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblMilliseconds;
		private DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit edtMaxWidth;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblMaxWidth;
		private DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit edtMaxHeight;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblMaxHeight;
		private DevExpress.CodeRush.UserControls.ColorSettingSwatch clrBorderColor;
		private DevExpress.CodeRush.Core.BigFeedback    fdbkSampleMessage;
		private DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit edtOpacity;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblPixels;
		private DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit edtRotationAngle;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblAngle;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkBold;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkItalic;
		/// <summary>
		/// Reload sets this and cmbFontName_QueryPopUp clears it, so installed fonts are enumerated
		/// once per reload and only when the list is actually opened.
		/// </summary>
		private bool _NeedToLoadFonts = false;
		/// <summary>
		/// The first BackupCurrentSettings call sets this, and the _Save fields below hold the live
		/// values captured at that moment; RestoreOriginalSettings does nothing while it is false.
		/// </summary>
		private bool _NeedToRestoreSettingsOnCancel = false;
		private int _SaveDuration;
		private int _SaveMaxWidth;
		private int _SaveMaxHeight;
		private double _SaveOpacity;
		private int _SaveRotationAngle;
		private string _SaveFontName;
		private FontStyle _SaveFontStyle;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl label1;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl label2;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblFont;
		private DevExpress.ZenmeRix.Controls.XtraEditors.ComboBoxEdit cmbFontName;
		private DevExpress.CodeRush.UserControls.ColorSettingSwatch clrFillColor;
		private bool _SaveEnabled;
		private System.ComponentModel.IContainer components;
		#endregion
		public OptBillboardHinting()
		{
			InitializeComponent();
			// This runs after InitializeComponent, so it replaces the "n0" format set there and
			// shows the angle with a degree sign.
			edtRotationAngle.Properties.DisplayFormat.FormatString = "0°";
		}
		protected override void Initialize()
		{
			base.Initialize ();
		}
		#region Options Machinery
		public static string GetCategory() { return "Hinting"; }
		public static string GetPageName() { return "Billboard Messages"; }
		public static DevExpress.CodeRush.Core.UserLevel GetLevel() { return DevExpress.CodeRush.Core.CodeRush.Options.GetLevel(typeof(OptBillboardHinting)); }
		/// <summary>
		/// Each access asks the options service for the storage keyed by "Hinting" and "Billboard
		/// Messages"; the swatches' BindingGroup joins those same two strings with a dot.
		/// </summary>
		public static DevExpress.CodeRush.Core.DecoupledStorage Storage { get { return DevExpress.CodeRush.Core.CodeRush.Options.GetStorage(GetCategory(), GetPageName()); } }
		public override string Category { get { return GetCategory(); } }
		public override string PageName { get { return GetPageName(); } }
		#endregion
		#region InitializeComponent
		/// <summary>
		/// Spin limits use decimal(int[]) bits, where the fourth element holds sign and scale;
		/// -2147483648 sets only the sign bit, so the angle runs from -45 to 45. Duration runs 50
		/// to 10000 in steps of 200, width and height 100 to 100000, and opacity 0 to 100 in steps
		/// of 5.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.chkEnabled = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.fdbkSampleMessage = new DevExpress.CodeRush.Core.BigFeedback();
			this.clrBorderColor = new DevExpress.CodeRush.UserControls.ColorSettingSwatch();
			this.lblFillColor = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.lblBorderColor = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.lblOpacity = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.edtOpacity = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
			this.btnSample = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.edtDuration = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
			this.lblDuration = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.lblMilliseconds = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.edtMaxWidth = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
			this.lblMaxWidth = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.edtMaxHeight = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
			this.lblMaxHeight = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.lblPixels = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.edtRotationAngle = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
			this.lblAngle = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.lblFont = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.chkBold = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkItalic = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.label1 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.label2 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.cmbFontName = new DevExpress.ZenmeRix.Controls.XtraEditors.ComboBoxEdit();
			this.clrFillColor = new DevExpress.CodeRush.UserControls.ColorSettingSwatch();
			((System.ComponentModel.ISupportInitialize)(this.chkEnabled.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.clrBorderColor)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.clrBorderColor.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.edtOpacity.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.edtDuration.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.edtMaxWidth.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.edtMaxHeight.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.edtRotationAngle.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkBold.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkItalic.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cmbFontName.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.clrFillColor)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.clrFillColor.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// chkEnabled
			// 
			this.chkEnabled.Location = new System.Drawing.Point(8, 3);
			this.chkEnabled.Name = "chkEnabled";
			// 
			// chkEnabled.Properties
			// 
			this.chkEnabled.Properties.Caption = "Enabled";
			this.chkEnabled.Size = new System.Drawing.Size(75, 18);
			this.chkEnabled.TabIndex = 0;
			this.chkEnabled.CheckedChanged += new System.EventHandler(this.chkEnabled_CheckedChanged);
			// 
			// fdbkSampleMessage
			// 
			this.fdbkSampleMessage.Text = "Sample\r\nMessage";
			// 
			// clrBorderColor
			// 
			this.clrBorderColor.BindingGroup = "Hinting.Billboard Messages";
			this.clrBorderColor.BindingSetting = "Border Color";
			this.clrBorderColor.Color = System.Drawing.SystemColors.Control;
			this.clrBorderColor.Cursor = System.Windows.Forms.Cursors.Hand;
			this.clrBorderColor.DropDownOnMouseHover = false;
			this.clrBorderColor.EditValue = "";
			this.clrBorderColor.InternalCloseOnLostFocus = true;
			this.clrBorderColor.InternalCloseOnOuterMouseClick = true;
			this.clrBorderColor.Location = new System.Drawing.Point(124, 76);
			this.clrBorderColor.Name = "clrBorderColor";
			// 
			// clrBorderColor.Properties
			// 
			this.clrBorderColor.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
																								  new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.clrBorderColor.Properties.PopupSizeable = false;
			this.clrBorderColor.Properties.ShowPopupCloseButton = false;
			this.clrBorderColor.ShowColorName = false;
			this.clrBorderColor.Size = new System.Drawing.Size(152, 20);
			this.clrBorderColor.TabIndex = 4;
			this.clrBorderColor.ToolTip = null;
			// 
			// lblFillColor
			// 
			this.lblFillColor.Location = new System.Drawing.Point(26, 40);
			this.lblFillColor.Name = "lblFillColor";
			this.lblFillColor.Size = new System.Drawing.Size(44, 13);
			this.lblFillColor.TabIndex = 1;
			this.lblFillColor.Text = "Fill Color:";
			// 
			// lblBorderColor
			// 
			this.lblBorderColor.Location = new System.Drawing.Point(26, 77);
			this.lblBorderColor.Name = "lblBorderColor";
			this.lblBorderColor.Size = new System.Drawing.Size(64, 13);
			this.lblBorderColor.TabIndex = 3;
			this.lblBorderColor.Text = "Border Color:";
			// 
			// lblOpacity
			// 
			this.lblOpacity.Location = new System.Drawing.Point(26, 117);
			this.lblOpacity.Name = "lblOpacity";
			this.lblOpacity.Size = new System.Drawing.Size(41, 13);
			this.lblOpacity.TabIndex = 5;
			this.lblOpacity.Text = "Opacity:";
			// 
			// edtOpacity
			// 
			this.edtOpacity.EditValue = new decimal(new int[] {
																  0,
																  0,
																  0,
																  0});
			this.edtOpacity.Location = new System.Drawing.Point(124, 113);
			this.edtOpacity.Name = "edtOpacity";
			this.edtOpacity.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
																							   new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
			this.edtOpacity.Properties.DisplayFormat.FormatString = "0\\%";
			this.edtOpacity.Properties.DisplayFormat.FormatType = DevExpress.ZenmeRix.Controls.Utils.FormatType.Custom;
			this.edtOpacity.Properties.Increment = new decimal(new int[] {
																			 5,
																			 0,
																			 0,
																			 0});
			this.edtOpacity.Properties.Mask.EditMask = "P0";
			this.edtOpacity.Properties.MaxValue = new decimal(new int[] {
																			100,
																			0,
																			0,
																			0});
			this.edtOpacity.Size = new System.Drawing.Size(75, 20);
			this.edtOpacity.TabIndex = 6;
			// 
			// btnSample
			// 
			this.btnSample.Location = new System.Drawing.Point(27, 364);
			this.btnSample.Name = "btnSample";
			this.btnSample.Size = new System.Drawing.Size(75, 23);
			this.btnSample.TabIndex = 23;
			this.btnSample.Text = "Test";
			this.btnSample.Click += new System.EventHandler(this.btnSample_Click);
			// 
			// edtDuration
			// 
			this.edtDuration.EditValue = new decimal(new int[] {
																   50,
																   0,
																   0,
																   0});
			this.edtDuration.Location = new System.Drawing.Point(124, 149);
			this.edtDuration.Name = "edtDuration";
			this.edtDuration.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
																							   new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
			this.edtDuration.Properties.DisplayFormat.FormatString = "N0";
			this.edtDuration.Properties.DisplayFormat.FormatType = DevExpress.ZenmeRix.Controls.Utils.FormatType.Numeric;
			this.edtDuration.Properties.Increment = new decimal(new int[] {
																			  200,
																			  0,
																			  0,
																			  0});
			this.edtDuration.Properties.Mask.EditMask = "n0";
			this.edtDuration.Properties.MaxValue = new decimal(new int[] {
																			 10000,
																			 0,
																			 0,
																			 0});
			this.edtDuration.Properties.MinValue = new decimal(new int[] {
																			 50,
																			 0,
																			 0,
																			 0});
			this.edtDuration.Size = new System.Drawing.Size(75, 20);
			this.edtDuration.TabIndex = 9;
			// 
			// lblDuration
			// 
			this.lblDuration.Location = new System.Drawing.Point(26, 152);
			this.lblDuration.Name = "lblDuration";
			this.lblDuration.Size = new System.Drawing.Size(45, 13);
			this.lblDuration.TabIndex = 8;
			this.lblDuration.Text = "Duration:";
			// 
			// lblMilliseconds
			// 
			this.lblMilliseconds.Appearance.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.lblMilliseconds.Location = new System.Drawing.Point(208, 152);
			this.lblMilliseconds.Name = "lblMilliseconds";
			this.lblMilliseconds.Size = new System.Drawing.Size(63, 13);
			this.lblMilliseconds.TabIndex = 10;
			this.lblMilliseconds.Text = "(milliseconds)";
			// 
			// edtMaxWidth
			// 
			this.edtMaxWidth.EditValue = new decimal(new int[] {
																   100,
																   0,
																   0,
																   0});
			this.edtMaxWidth.Location = new System.Drawing.Point(124, 185);
			this.edtMaxWidth.Name = "edtMaxWidth";
			this.edtMaxWidth.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
																							   new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
			this.edtMaxWidth.Properties.DisplayFormat.FormatString = "n0";
			this.edtMaxWidth.Properties.DisplayFormat.FormatType = DevExpress.ZenmeRix.Controls.Utils.FormatType.Numeric;
			this.edtMaxWidth.Properties.Increment = new decimal(new int[] {
																			  100,
																			  0,
																			  0,
																			  0});
			this.edtMaxWidth.Properties.Mask.EditMask = "n0";
			this.edtMaxWidth.Properties.MaxValue = new decimal(new int[] {
																			 100000,
																			 0,
																			 0,
																			 0});
			this.edtMaxWidth.Properties.MinValue = new decimal(new int[] {
																			 100,
																			 0,
																			 0,
																			 0});
			this.edtMaxWidth.Size = new System.Drawing.Size(75, 20);
			this.edtMaxWidth.TabIndex = 12;
			// 
			// lblMaxWidth
			// 
			this.lblMaxWidth.Location = new System.Drawing.Point(27, 189);
			this.lblMaxWidth.Name = "lblMaxWidth";
			this.lblMaxWidth.Size = new System.Drawing.Size(55, 13);
			this.lblMaxWidth.TabIndex = 11;
			this.lblMaxWidth.Text = "Max Width:";
			// 
			// edtMaxHeight
			// 
			this.edtMaxHeight.EditValue = new decimal(new int[] {
																	100,
																	0,
																	0,
																	0});
			this.edtMaxHeight.Location = new System.Drawing.Point(124, 221);
			this.edtMaxHeight.Name = "edtMaxHeight";
			this.edtMaxHeight.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
																								new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
			this.edtMaxHeight.Properties.DisplayFormat.FormatString = "n0";
			this.edtMaxHeight.Properties.DisplayFormat.FormatType = DevExpress.ZenmeRix.Controls.Utils.FormatType.Numeric;
			this.edtMaxHeight.Properties.Increment = new decimal(new int[] {
																			   100,
																			   0,
																			   0,
																			   0});
			this.edtMaxHeight.Properties.Mask.EditMask = "n0";
			this.edtMaxHeight.Properties.MaxValue = new decimal(new int[] {
																			  100000,
																			  0,
																			  0,
																			  0});
			this.edtMaxHeight.Properties.MinValue = new decimal(new int[] {
																			  100,
																			  0,
																			  0,
																			  0});
			this.edtMaxHeight.Size = new System.Drawing.Size(75, 20);
			this.edtMaxHeight.TabIndex = 15;
			// 
			// lblMaxHeight
			// 
			this.lblMaxHeight.Location = new System.Drawing.Point(27, 225);
			this.lblMaxHeight.Name = "lblMaxHeight";
			this.lblMaxHeight.Size = new System.Drawing.Size(58, 13);
			this.lblMaxHeight.TabIndex = 14;
			this.lblMaxHeight.Text = "Max Height:";
			// 
			// lblPixels
			// 
			this.lblPixels.Appearance.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.lblPixels.Location = new System.Drawing.Point(208, 205);
			this.lblPixels.Name = "lblPixels";
			this.lblPixels.Size = new System.Drawing.Size(35, 13);
			this.lblPixels.TabIndex = 13;
			this.lblPixels.Text = "(pixels)";
			// 
			// edtRotationAngle
			// 
			this.edtRotationAngle.EditValue = new decimal(new int[] {
																		0,
																		0,
																		0,
																		0});
			this.edtRotationAngle.Location = new System.Drawing.Point(124, 256);
			this.edtRotationAngle.Name = "edtRotationAngle";
			this.edtRotationAngle.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
																								   new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
			this.edtRotationAngle.Properties.DisplayFormat.FormatString = "n0";
			this.edtRotationAngle.Properties.DisplayFormat.FormatType = DevExpress.ZenmeRix.Controls.Utils.FormatType.Custom;
			this.edtRotationAngle.Properties.Increment = new decimal(new int[] {
																				   5,
																				   0,
																				   0,
																				   0});
			this.edtRotationAngle.Properties.Mask.EditMask = "n0";
			this.edtRotationAngle.Properties.MaxValue = new decimal(new int[] {
																				  45,
																				  0,
																				  0,
																				  0});
			this.edtRotationAngle.Properties.MinValue = new decimal(new int[] {
																				  45,
																				  0,
																				  0,
																				  -2147483648});
			this.edtRotationAngle.Size = new System.Drawing.Size(75, 20);
			this.edtRotationAngle.TabIndex = 17;
			// 
			// lblAngle
			// 
			this.lblAngle.Location = new System.Drawing.Point(27, 260);
			this.lblAngle.Name = "lblAngle";
			this.lblAngle.Size = new System.Drawing.Size(31, 13);
			this.lblAngle.TabIndex = 16;
			this.lblAngle.Text = "Angle:";
			// 
			// lblFont
			// 
			this.lblFont.Location = new System.Drawing.Point(27, 295);
			this.lblFont.Name = "lblFont";
			this.lblFont.Size = new System.Drawing.Size(26, 13);
			this.lblFont.TabIndex = 19;
			this.lblFont.Text = "Font:";
			// 
			// chkBold
			// 
			this.chkBold.Location = new System.Drawing.Point(124, 317);
			this.chkBold.Name = "chkBold";
			// 
			// chkBold.Properties
			// 
			this.chkBold.Properties.Caption = "Bold";
			this.chkBold.Size = new System.Drawing.Size(58, 18);
			this.chkBold.TabIndex = 21;
			// 
			// chkItalic
			// 
			this.chkItalic.Location = new System.Drawing.Point(124, 339);
			this.chkItalic.Name = "chkItalic";
			// 
			// chkItalic.Properties
			// 
			this.chkItalic.Properties.Caption = "Italic";
			this.chkItalic.Size = new System.Drawing.Size(58, 18);
			this.chkItalic.TabIndex = 22;
			// 
			// label1
			// 
			this.label1.Appearance.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.label1.Location = new System.Drawing.Point(208, 114);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(45, 13);
			this.label1.TabIndex = 7;
			this.label1.Text = "(percent)";
			// 
			// label2
			// 
			this.label2.Appearance.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.label2.Location = new System.Drawing.Point(208, 257);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(47, 13);
			this.label2.TabIndex = 18;
			this.label2.Text = "(degrees)";
			// 
			// cmbFontName
			// 
			this.cmbFontName.EditValue = "Impact";
			this.cmbFontName.Location = new System.Drawing.Point(124, 291);
			this.cmbFontName.Name = "cmbFontName";
			this.cmbFontName.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
																								  new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cmbFontName.Properties.DropDownRows = 24;
			this.cmbFontName.Size = new System.Drawing.Size(237, 20);
			this.cmbFontName.TabIndex = 24;
			this.cmbFontName.QueryPopUp += new System.ComponentModel.CancelEventHandler(this.cmbFontName_QueryPopUp);
			// 
			// clrFillColor
			// 
			this.clrFillColor.BindingGroup = "Hinting.Billboard Messages";
			this.clrFillColor.BindingSetting = "Fill Color";
			this.clrFillColor.Color = System.Drawing.SystemColors.Control;
			this.clrFillColor.Cursor = System.Windows.Forms.Cursors.Hand;
			this.clrFillColor.DropDownOnMouseHover = false;
			this.clrFillColor.EditValue = "";
			this.clrFillColor.InternalCloseOnLostFocus = true;
			this.clrFillColor.InternalCloseOnOuterMouseClick = true;
			this.clrFillColor.Location = new System.Drawing.Point(124, 39);
			this.clrFillColor.Name = "clrFillColor";
			// 
			// clrFillColor.Properties
			// 
			this.clrFillColor.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
																								new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.clrFillColor.Properties.PopupSizeable = false;
			this.clrFillColor.Properties.ShowPopupCloseButton = false;
			this.clrFillColor.ShowColorName = false;
			this.clrFillColor.Size = new System.Drawing.Size(152, 20);
			this.clrFillColor.TabIndex = 2;
			this.clrFillColor.ToolTip = null;
			// 
			// OptBillboardHinting
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Controls.Add(this.cmbFontName);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.chkItalic);
			this.Controls.Add(this.chkBold);
			this.Controls.Add(this.lblFont);
			this.Controls.Add(this.edtRotationAngle);
			this.Controls.Add(this.lblAngle);
			this.Controls.Add(this.lblPixels);
			this.Controls.Add(this.edtMaxWidth);
			this.Controls.Add(this.lblMaxWidth);
			this.Controls.Add(this.edtMaxHeight);
			this.Controls.Add(this.lblMaxHeight);
			this.Controls.Add(this.lblMilliseconds);
			this.Controls.Add(this.edtDuration);
			this.Controls.Add(this.lblDuration);
			this.Controls.Add(this.btnSample);
			this.Controls.Add(this.edtOpacity);
			this.Controls.Add(this.lblOpacity);
			this.Controls.Add(this.clrBorderColor);
			this.Controls.Add(this.clrFillColor);
			this.Controls.Add(this.chkEnabled);
			this.Controls.Add(this.lblBorderColor);
			this.Controls.Add(this.lblFillColor);
			this.Name = "OptBillboardHinting";
			this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptBillboardHinting_CommitChanges);
			this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptBillboardHinting_PreparePage);
			this.CancelChanges += new DevExpress.CodeRush.Core.OptionsPage.CancelChangesEventHandler(this.OptBillboardHinting_CancelChanges);
			this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptBillboardHinting_RestoreDefaults);
			((System.ComponentModel.ISupportInitialize)(this.chkEnabled.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.clrBorderColor.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.clrBorderColor)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.edtOpacity.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.edtDuration.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.edtMaxWidth.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.edtMaxHeight.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.edtRotationAngle.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkBold.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkItalic.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cmbFontName.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.clrFillColor.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.clrFillColor)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
		/// <summary>
		/// The designer container is disposed only on an explicit dispose, while base disposal runs
		/// in both cases.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose (disposing);
		}
		private void OptBillboardHinting_PreparePage(object sender, DevExpress.CodeRush.Core.OptionsPageStorageEventArgs ea)
		{
			Reload(ea);
		}
		
		/// <summary>
		/// Reloading here keeps the editors in step when the stored options change while the page
		/// exists.
		/// </summary>
		protected override void HandleOptionsChanged(DevExpress.CodeRush.Core.OptionsPageStorageEventArgs ea)
		{
			Reload(ea);
		}

		/// <summary>
		/// Each read falls back to the current hint setting, so a key that was never stored shows
		/// the live value. Setting _NeedToLoadFonts makes the next dropdown rebuild the font list.
		/// </summary>
		private void Reload(DevExpress.CodeRush.Core.OptionsPageStorageEventArgs ea)
		{
			_NeedToLoadFonts = true;
			edtDuration.Value = ea.Storage.ReadInt32(REG.Settings, REG.Duration, DevExpress.CodeRush.Core.CodeRush.Hints.Settings.FeedbackDisplayTime);
			edtMaxWidth.Value = ea.Storage.ReadInt32(REG.Settings, REG.MaxWidth, DevExpress.CodeRush.Core.CodeRush.Hints.Settings.FeedbackMaxWidth);
			edtMaxHeight.Value = ea.Storage.ReadInt32(REG.Settings, REG.MaxHeight, DevExpress.CodeRush.Core.CodeRush.Hints.Settings.FeedbackMaxHeight);
			// The live opacity default is cast to int before use as the fallback, which drops any
			// fraction.
			edtOpacity.Value = ea.Storage.ReadInt32(REG.Settings, REG.Opacity, (int)DevExpress.CodeRush.Core.CodeRush.Hints.Settings.FeedbackOpacity);
			edtRotationAngle.Value = ea.Storage.ReadInt32(REG.Settings, REG.Angle, DevExpress.CodeRush.Core.CodeRush.Hints.Settings.FeedbackRotationAngle);
			cmbFontName.Text = ea.Storage.ReadString(REG.Settings, REG.FontName, DevExpress.CodeRush.Core.CodeRush.Hints.Settings.FeedbackFontName);
			// The stored flags are tested one by one; for example, a default style of Bold|Italic
			// yields true here and true for italic below.
			bool initialBold = ((DevExpress.CodeRush.Core.CodeRush.Hints.Settings.FeedbackFontStyle & FontStyle.Bold) == FontStyle.Bold);
			chkBold.Checked = ea.Storage.ReadBoolean(REG.Settings, REG.Bold, initialBold);
			bool initialItalic = ((DevExpress.CodeRush.Core.CodeRush.Hints.Settings.FeedbackFontStyle & FontStyle.Italic) == FontStyle.Italic);
			chkItalic.Checked = ea.Storage.ReadBoolean(REG.Settings, REG.Italic, initialItalic);
			chkEnabled.Checked = ea.Storage.ReadBoolean(REG.Settings, REG.Enabled, DevExpress.CodeRush.Core.CodeRush.Hints.Settings.BigFeedbackEnabled);
			// The explicit call is needed because CheckedChanged fires only when the value
			// changes, and a reload may leave it unchanged.
			EnableControls(chkEnabled.Checked);
		}

		/// <summary>
		/// chkEnabled is left out, so the user can always switch the other controls back on.
		/// </summary>
		public void EnableControls(bool shouldEnable)
		{
			lblOpacity.Enabled = shouldEnable;
			lblDuration.Enabled = shouldEnable;
			lblMaxWidth.Enabled = shouldEnable;
			lblFillColor.Enabled = shouldEnable;
			lblMaxHeight.Enabled = shouldEnable;
			lblBorderColor.Enabled = shouldEnable;
			lblMilliseconds.Enabled = shouldEnable;
			lblPixels.Enabled = shouldEnable;
			lblFont.Enabled = shouldEnable;
			lblAngle.Enabled = shouldEnable;
			clrFillColor.Enabled = shouldEnable;
			clrBorderColor.Enabled = shouldEnable;
			edtDuration.Enabled = shouldEnable;
			edtMaxWidth.Enabled = shouldEnable;
			edtMaxHeight.Enabled = shouldEnable;
			edtOpacity.Enabled = shouldEnable;
			edtRotationAngle.Enabled = shouldEnable;
			chkBold.Enabled = shouldEnable;
			chkItalic.Enabled = shouldEnable;
			cmbFontName.Enabled = shouldEnable;
			btnSample.Enabled = shouldEnable;
		}

		private void chkEnabled_CheckedChanged(object sender, System.EventArgs e)
		{
			EnableControls(chkEnabled.Checked);
		}

		/// <summary>
		/// Because of BeginUpdate/EndUpdate in try/finally, the item list leaves update mode even
		/// if enumeration throws, and Clear keeps repeated reloads from adding duplicate names.
		/// </summary>
		private void cmbFontName_QueryPopUp(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (_NeedToLoadFonts)
			{
				_NeedToLoadFonts = false;
				cmbFontName.Properties.Items.BeginUpdate();
				try
				{
					cmbFontName.Properties.Items.Clear();
					// Enumerate fonts
					foreach (FontFamily font in FontFamily.Families)
						cmbFontName.Properties.Items.Add(font.Name);
				}
				finally
				{
					cmbFontName.Properties.Items.EndUpdate();
				}
			}
		}

		/// <summary>
		/// Only storage is written here, not the live hint settings. Spin values are cast from
		/// decimal to int, and the font name is saved as typed, even if it is not in the list.
		/// </summary>
		private void OptBillboardHinting_CommitChanges(object sender, DevExpress.CodeRush.Core.OptionsPageStorageEventArgs ea)
		{
			ea.Storage.WriteInt32(REG.Settings, REG.Duration, (int) edtDuration.Value);
			ea.Storage.WriteInt32(REG.Settings, REG.MaxWidth, (int) edtMaxWidth.Value);
			ea.Storage.WriteInt32(REG.Settings, REG.MaxHeight, (int) edtMaxHeight.Value);
			ea.Storage.WriteInt32(REG.Settings, REG.Opacity, (int) edtOpacity.Value);
			ea.Storage.WriteInt32(REG.Settings, REG.Angle, (int) edtRotationAngle.Value);
			ea.Storage.WriteString(REG.Settings, REG.FontName, cmbFontName.Text);
			ea.Storage.WriteBoolean(REG.Settings, REG.Bold, chkBold.Checked);
			ea.Storage.WriteBoolean(REG.Settings, REG.Italic, chkItalic.Checked);
			ea.Storage.WriteBoolean(REG.Settings, REG.Enabled, chkEnabled.Checked);
		}
		
		/// <summary>
		/// The capture happens only while the flag is unset, so repeated Test clicks keep the
		/// values from before the first test, not those from an earlier test.
		/// </summary>
		private void BackupCurrentSettings()
		{
			if (!_NeedToRestoreSettingsOnCancel)
			{
				_NeedToRestoreSettingsOnCancel = true;
				_SaveDuration = DevExpress.CodeRush.Core.CodeRush.Hints.Settings.FeedbackDisplayTime;
				_SaveMaxWidth = DevExpress.CodeRush.Core.CodeRush.Hints.Settings.FeedbackMaxWidth;
				_SaveMaxHeight = DevExpress.CodeRush.Core.CodeRush.Hints.Settings.FeedbackMaxHeight;
				_SaveOpacity = DevExpress.CodeRush.Core.CodeRush.Hints.Settings.FeedbackOpacity;
				_SaveRotationAngle = DevExpress.CodeRush.Core.CodeRush.Hints.Settings.FeedbackRotationAngle;
				_SaveFontName = DevExpress.CodeRush.Core.CodeRush.Hints.Settings.FeedbackFontName;
				_SaveFontStyle = DevExpress.CodeRush.Core.CodeRush.Hints.Settings.FeedbackFontStyle;
				_SaveEnabled = DevExpress.CodeRush.Core.CodeRush.Hints.Settings.BigFeedbackEnabled;
			}
		}
		/// <summary>
		/// Backup must come first, because the lines after it overwrite the live settings that
		/// Cancel is meant to restore. BigFeedbackEnabled is backed up but not changed here.
		/// </summary>
		private void btnSample_Click(object sender, System.EventArgs e)
		{
			BackupCurrentSettings();
			DevExpress.CodeRush.Core.CodeRush.Hints.Settings.FeedbackDisplayTime = (int)edtDuration.Value;
			DevExpress.CodeRush.Core.CodeRush.Hints.Settings.FeedbackMaxWidth = (int)edtMaxWidth.Value;
			DevExpress.CodeRush.Core.CodeRush.Hints.Settings.FeedbackMaxHeight = (int)edtMaxHeight.Value;
			DevExpress.CodeRush.Core.CodeRush.Hints.Settings.FeedbackOpacity = (int)edtOpacity.Value;
			DevExpress.CodeRush.Core.CodeRush.Hints.Settings.FeedbackRotationAngle = (int)edtRotationAngle.Value;
			DevExpress.CodeRush.Core.CodeRush.Hints.Settings.FeedbackFontName = cmbFontName.Text;
			FontStyle fontStyle;
			// The two checkboxes map to four styles: both checked gives Bold|Italic, one checked
			// gives that style alone, and neither gives Regular.
			if (chkBold.Checked)
				if (chkItalic.Checked)
					fontStyle = FontStyle.Bold | FontStyle.Italic;
				else
					fontStyle = FontStyle.Bold;
			else
				if (chkItalic.Checked)
				fontStyle = FontStyle.Italic;
			else
				fontStyle = FontStyle.Regular;
			DevExpress.CodeRush.Core.CodeRush.Hints.Settings.FeedbackFontStyle = fontStyle;
			// The desktop window handle is passed to Show as the window for the sample message.
			DevExpress.CodeRush.Win32.HWND hwnd = DevExpress.CodeRush.Win32.NativeMethods.GetDesktopWindow();
			fdbkSampleMessage.Show(hwnd);
		}

		/// <summary>
		/// If Test was never pressed, the live settings were never touched, so there is nothing to
		/// put back.
		/// </summary>
		private void RestoreOriginalSettings()
		{
			if (!_NeedToRestoreSettingsOnCancel)
				return;
			DevExpress.CodeRush.Core.CodeRush.Hints.Settings.FeedbackDisplayTime = _SaveDuration;
			DevExpress.CodeRush.Core.CodeRush.Hints.Settings.FeedbackMaxWidth = _SaveMaxWidth;
			DevExpress.CodeRush.Core.CodeRush.Hints.Settings.FeedbackMaxHeight = _SaveMaxHeight;
			DevExpress.CodeRush.Core.CodeRush.Hints.Settings.FeedbackOpacity = _SaveOpacity;
			DevExpress.CodeRush.Core.CodeRush.Hints.Settings.FeedbackRotationAngle = _SaveRotationAngle;
			DevExpress.CodeRush.Core.CodeRush.Hints.Settings.FeedbackFontName = _SaveFontName;
			DevExpress.CodeRush.Core.CodeRush.Hints.Settings.FeedbackFontStyle = _SaveFontStyle;
			DevExpress.CodeRush.Core.CodeRush.Hints.Settings.BigFeedbackEnabled = _SaveEnabled;
		}

		/// <summary>
		/// Storage needs no undo here, since only CommitChanges writes to it.
		/// </summary>
		private void OptBillboardHinting_CancelChanges(object sender, DevExpress.CodeRush.Core.OptionsPageStorageEventArgs ea)
		{
			RestoreOriginalSettings();
		}

		/// <summary>
		/// Fixed values replace the editor contents instead of the live hint settings, and the
		/// color swatches are not reset here. The values reach storage only if CommitChanges then
		/// runs. If Enabled was off, checking it raises CheckedChanged and re-enables the controls.
		/// </summary>
		private void OptBillboardHinting_RestoreDefaults(object sender, DevExpress.CodeRush.Core.OptionsPageEventArgs ea)
		{
			edtDuration.Value = 3800;
			edtMaxWidth.Value = 600;
			edtMaxHeight.Value = 400;
			edtOpacity.Value = 40;
			// -10 lies inside the editor's -45 to 45 range.
			edtRotationAngle.Value = -10;
			cmbFontName.Text = "Impact";
			chkBold.Checked = false;
			chkItalic.Checked = false;
			chkEnabled.Checked = true;
		}

	}
	#endregion
	
}
