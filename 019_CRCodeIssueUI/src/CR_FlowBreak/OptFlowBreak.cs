/*
 * Lets the user configure how flow breaks are painted. It loads settings from options storage into
 * the controls, writes them back when the page commits, and shows two live previews: an animated
 * arrow and a faded icon. While Reload assigns control values, the shared _Loading flag suppresses
 * preview refreshes. Other control changes go through a 750 ms one-shot timer, so several slider
 * moves before the tick produce a single new arrow animation. A separate quick-setting checkbox
 * exposes only the Enabled flag and writes it straight to storage.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.UserControls;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;

namespace CR_FlowBreak {
    [QuickSettingsSupported]
    [UserLevel(UserLevel.Power)]
    public class OptFlowBreak : OptionsPage {

        /// <summary>
        /// Default for the Enabled flag. Reload and the quick-setting prepare step use it when
        /// storage has no value, and the quick-setting restore step applies it.
        /// </summary>
        const bool BOOL_DefaultEnabled = true;

        /// <summary>
        /// True only while Reload runs. DoRefreshPreview and NeedToRefreshPreview return early
        /// while it is set, so the control assignments made during loading never start the arrow.
        /// </summary>
        bool _Loading;
        PreviewPanel pnlFlowBreakIconPreview;
        /// <summary>
        /// A 16x16 square centred in the icon preview panel, computed in PreparePage. For the
        /// designed 54x40 panel it sits at (54/2-8, 40/2-8) = (19, 12).
        /// </summary>
        Rectangle _PreviewRect;
        TrackBarControl trkArrowSpeed;
        LabelControl lblPixelsPerSecond;
        ColorSwatch clrCustomArrowColor;
        LabelControl label9;
        LabelControl label11;
        TrackBarControl trkBorderOpacity;
        TrackBarControl trkFillOpacity;
        CheckEdit rbnMatchFlowBreakIconColors;
        CheckEdit rbnCustomColor;
        PreviewPanel pnlPreview;
        /// <summary>
        /// Animates on the window handle of pnlPreview; its Stopping event invalidates that panel.
        /// </summary>
        GdiAnimatedArrow arrow;
        /// <summary>
        /// Waits 750 ms after a change before DoRefreshPreview runs; its tick handler stops it, so
        /// each start gives at most one refresh.
        /// </summary>
        Timer tmrRefreshDelay;
        LabelControl label13;
        TrackBarControl trkFlowBreakIconOpacity;
        CheckEdit chkEnabled;
        LabelControl lblArrowSpeed;
        LabelControl lblSlow;
        LabelControl lblFast;
        LabelControl lblBorderOpacity;
        LabelControl lblFillOpacity;
        LabelControl lblColor;
        LabelControl lblOpaqueBorder;
        LabelControl lblOpaqueFill;
        LabelControl lblOpaqueIcon;
        LabelControl lblPreview;
        LabelControl lblIconOpacity;
        LabelControl lblArrowPreview;
        /// <summary>
        /// Stays hidden on the page itself; the quick-setting provider uses it as its visualizer.
        /// </summary>
        CheckEdit chkQuickEnable;
        System.ComponentModel.IContainer components;
        public OptFlowBreak() {
            InitializeComponent();
        }
        protected override void Initialize() {
            base.Initialize();
            // Runs after base initialization so the provider is attached to an initialized page.
            InitializeQuickSettingProvider();
        }
        public static string GetCategory() {
            return "Editor\\Painting";
        }
        public static string GetPageName() {
            return "Flow Break Evaluation";
        }
        /// <summary>
        /// Calls GetStorage with this page's own category and name on every access.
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
        private void InitializeComponent() {
            this.lblArrowSpeed = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.trkArrowSpeed = new DevExpress.ZenmeRix.Controls.XtraEditors.TrackBarControl();
            this.lblPixelsPerSecond = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.lblSlow = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.lblFast = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.lblBorderOpacity = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.lblFillOpacity = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.lblColor = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.rbnMatchFlowBreakIconColors = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.rbnCustomColor = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.clrCustomArrowColor = new DevExpress.CodeRush.UserControls.ColorSwatch();
            this.trkBorderOpacity = new DevExpress.ZenmeRix.Controls.XtraEditors.TrackBarControl();
            this.trkFillOpacity = new DevExpress.ZenmeRix.Controls.XtraEditors.TrackBarControl();
            this.lblArrowPreview = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.lblOpaqueBorder = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.label9 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.lblOpaqueFill = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.label11 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.pnlPreview = new DevExpress.CodeRush.UserControls.PreviewPanel();
            this.arrow = new DevExpress.CodeRush.PlugInCore.GdiAnimatedArrow();
            this.tmrRefreshDelay = new System.Windows.Forms.Timer();
            this.lblOpaqueIcon = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.label13 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.lblPreview = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.trkFlowBreakIconOpacity = new DevExpress.ZenmeRix.Controls.XtraEditors.TrackBarControl();
            this.lblIconOpacity = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.pnlFlowBreakIconPreview = new DevExpress.CodeRush.UserControls.PreviewPanel();
            this.chkEnabled = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkQuickEnable = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.trkArrowSpeed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trkArrowSpeed.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbnMatchFlowBreakIconColors.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbnCustomColor.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.clrCustomArrowColor.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trkBorderOpacity)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trkBorderOpacity.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trkFillOpacity)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trkFillOpacity.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.arrow)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trkFlowBreakIconOpacity)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trkFlowBreakIconOpacity.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnabled.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // lblArrowSpeed
            this.lblArrowSpeed.Location = new System.Drawing.Point(14, 116);
            this.lblArrowSpeed.Name = "lblArrowSpeed";
            this.lblArrowSpeed.Size = new System.Drawing.Size(65, 13);
            this.lblArrowSpeed.TabIndex = 7;
            this.lblArrowSpeed.Text = "Arrow speed:";
            // trkArrowSpeed
            this.trkArrowSpeed.EditValue = 200;
            this.trkArrowSpeed.Location = new System.Drawing.Point(102, 108);
            this.trkArrowSpeed.Name = "trkArrowSpeed";
            this.trkArrowSpeed.Properties.AllowFocused = false;
            this.trkArrowSpeed.Properties.Maximum = 800;
            this.trkArrowSpeed.Properties.Minimum = 50;
            this.trkArrowSpeed.Properties.TickFrequency = 50;
            this.trkArrowSpeed.Size = new System.Drawing.Size(297, 45);
            this.trkArrowSpeed.TabIndex = 8;
            this.trkArrowSpeed.Value = 200;
            this.trkArrowSpeed.ValueChanged += new System.EventHandler(this.trkArrowSpeed_ValueChanged);
            // lblPixelsPerSecond
            this.lblPixelsPerSecond.Appearance.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblPixelsPerSecond.Location = new System.Drawing.Point(408, 116);
            this.lblPixelsPerSecond.Name = "lblPixelsPerSecond";
            this.lblPixelsPerSecond.Size = new System.Drawing.Size(86, 13);
            this.lblPixelsPerSecond.TabIndex = 9;
            this.lblPixelsPerSecond.Text = "200 pixels/second";
            // lblSlow
            this.lblSlow.Location = new System.Drawing.Point(102, 148);
            this.lblSlow.Name = "lblSlow";
            this.lblSlow.Size = new System.Drawing.Size(21, 13);
            this.lblSlow.TabIndex = 10;
            this.lblSlow.Text = "slow";
            // lblFast
            this.lblFast.Location = new System.Drawing.Point(380, 153);
            this.lblFast.Name = "lblFast";
            this.lblFast.Size = new System.Drawing.Size(19, 13);
            this.lblFast.TabIndex = 11;
            this.lblFast.Text = "fast";
            // lblBorderOpacity
            this.lblBorderOpacity.Location = new System.Drawing.Point(14, 180);
            this.lblBorderOpacity.Name = "lblBorderOpacity";
            this.lblBorderOpacity.Size = new System.Drawing.Size(76, 13);
            this.lblBorderOpacity.TabIndex = 12;
            this.lblBorderOpacity.Text = "Border Opacity:";
            // lblFillOpacity
            this.lblFillOpacity.Location = new System.Drawing.Point(14, 244);
            this.lblFillOpacity.Name = "lblFillOpacity";
            this.lblFillOpacity.Size = new System.Drawing.Size(56, 13);
            this.lblFillOpacity.TabIndex = 16;
            this.lblFillOpacity.Text = "Fill Opacity:";
            // lblColor
            this.lblColor.Location = new System.Drawing.Point(14, 292);
            this.lblColor.Name = "lblColor";
            this.lblColor.Size = new System.Drawing.Size(29, 13);
            this.lblColor.TabIndex = 20;
            this.lblColor.Text = "Color:";
            // rbnMatchFlowBreakIconColors
            this.rbnMatchFlowBreakIconColors.EditValue = true;
            this.rbnMatchFlowBreakIconColors.Location = new System.Drawing.Point(32, 316);
            this.rbnMatchFlowBreakIconColors.Name = "rbnMatchFlowBreakIconColors";
            this.rbnMatchFlowBreakIconColors.Properties.Caption = "Match flow break icon colors";
            this.rbnMatchFlowBreakIconColors.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
            this.rbnMatchFlowBreakIconColors.Properties.RadioGroupIndex = 0;
            this.rbnMatchFlowBreakIconColors.Size = new System.Drawing.Size(191, 18);
            this.rbnMatchFlowBreakIconColors.TabIndex = 21;
            this.rbnMatchFlowBreakIconColors.CheckedChanged += new System.EventHandler(this.rbnMatchFlowBreakIconColors_CheckedChanged);
            this.rbnMatchFlowBreakIconColors.Click += new System.EventHandler(this.rbnMatchFlowBreakIconColors_Click);
            // rbnCustomColor
            this.rbnCustomColor.Location = new System.Drawing.Point(32, 340);
            this.rbnCustomColor.Name = "rbnCustomColor";
            this.rbnCustomColor.Properties.Caption = "Custom color:";
            this.rbnCustomColor.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
            this.rbnCustomColor.Properties.RadioGroupIndex = 0;
            this.rbnCustomColor.Size = new System.Drawing.Size(121, 18);
            this.rbnCustomColor.TabIndex = 22;
            this.rbnCustomColor.TabStop = false;
            this.rbnCustomColor.CheckedChanged += new System.EventHandler(this.rbnMatchFlowBreakIconColors_CheckedChanged);
            this.rbnCustomColor.Click += new System.EventHandler(this.rbnMatchFlowBreakIconColors_Click);
            // clrCustomArrowColor
            this.clrCustomArrowColor.Color = System.Drawing.SystemColors.Control;
            this.clrCustomArrowColor.Cursor = System.Windows.Forms.Cursors.Hand;
            this.clrCustomArrowColor.DropDownOnMouseHover = false;
            this.clrCustomArrowColor.EditValue = "colorSwatch1";
            this.clrCustomArrowColor.InternalCloseOnLostFocus = true;
            this.clrCustomArrowColor.InternalCloseOnOuterMouseClick = true;
            this.clrCustomArrowColor.Location = new System.Drawing.Point(156, 340);
            this.clrCustomArrowColor.Name = "clrCustomArrowColor";
            this.clrCustomArrowColor.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.clrCustomArrowColor.Properties.PopupSizeable = false;
            this.clrCustomArrowColor.Properties.ShowPopupCloseButton = false;
            this.clrCustomArrowColor.ShowColorName = false;
            this.clrCustomArrowColor.Size = new System.Drawing.Size(152, 20);
            this.clrCustomArrowColor.TabIndex = 23;
            this.clrCustomArrowColor.ToolTip = null;
            this.clrCustomArrowColor.ColorChange += new System.EventHandler(this.RefreshPreview);
            // trkBorderOpacity
            this.trkBorderOpacity.EditValue = 128;
            this.trkBorderOpacity.Location = new System.Drawing.Point(102, 172);
            this.trkBorderOpacity.Name = "trkBorderOpacity";
            this.trkBorderOpacity.Properties.AllowFocused = false;
            this.trkBorderOpacity.Properties.Maximum = 255;
            this.trkBorderOpacity.Properties.TickFrequency = 32;
            this.trkBorderOpacity.Size = new System.Drawing.Size(297, 45);
            this.trkBorderOpacity.TabIndex = 13;
            this.trkBorderOpacity.Value = 128;
            this.trkBorderOpacity.ValueChanged += new System.EventHandler(this.RefreshPreview);
            // trkFillOpacity
            this.trkFillOpacity.EditValue = 70;
            this.trkFillOpacity.Location = new System.Drawing.Point(102, 236);
            this.trkFillOpacity.Name = "trkFillOpacity";
            this.trkFillOpacity.Properties.AllowFocused = false;
            this.trkFillOpacity.Properties.Maximum = 255;
            this.trkFillOpacity.Properties.TickFrequency = 32;
            this.trkFillOpacity.Size = new System.Drawing.Size(297, 45);
            this.trkFillOpacity.TabIndex = 17;
            this.trkFillOpacity.Value = 70;
            this.trkFillOpacity.ValueChanged += new System.EventHandler(this.RefreshPreview);
            // lblArrowPreview
            this.lblArrowPreview.Location = new System.Drawing.Point(14, 368);
            this.lblArrowPreview.Name = "lblArrowPreview";
            this.lblArrowPreview.Size = new System.Drawing.Size(42, 13);
            this.lblArrowPreview.TabIndex = 24;
            this.lblArrowPreview.Text = "Preview:";
            this.lblArrowPreview.Click += new System.EventHandler(this.RefreshPreview);
            // lblOpaqueBorder
            this.lblOpaqueBorder.Location = new System.Drawing.Point(363, 204);
            this.lblOpaqueBorder.Name = "lblOpaqueBorder";
            this.lblOpaqueBorder.Size = new System.Drawing.Size(36, 13);
            this.lblOpaqueBorder.TabIndex = 15;
            this.lblOpaqueBorder.Text = "opaque";
            // label9
            this.label9.Appearance.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.label9.Location = new System.Drawing.Point(102, 208);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(57, 13);
            this.label9.TabIndex = 14;
            this.label9.Text = "transparent";
            // lblOpaqueFill
            this.lblOpaqueFill.Location = new System.Drawing.Point(363, 272);
            this.lblOpaqueFill.Name = "lblOpaqueFill";
            this.lblOpaqueFill.Size = new System.Drawing.Size(36, 13);
            this.lblOpaqueFill.TabIndex = 19;
            this.lblOpaqueFill.Text = "opaque";
            // label11
            this.label11.Appearance.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.label11.Location = new System.Drawing.Point(102, 272);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(57, 13);
            this.label11.TabIndex = 18;
            this.label11.Text = "transparent";
            // pnlPreview
            this.pnlPreview.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.pnlPreview.BorderColor = System.Drawing.SystemColors.ControlDark;
            this.pnlPreview.Location = new System.Drawing.Point(18, 384);
            this.pnlPreview.Name = "pnlPreview";
            this.pnlPreview.Size = new System.Drawing.Size(499, 89);
            this.pnlPreview.TabIndex = 25;
            this.pnlPreview.Click += new System.EventHandler(this.RefreshPreview);
            this.pnlPreview.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlPreview_Paint);
            // arrow
            this.arrow.BorderColor = System.Drawing.Color.Empty;
            this.arrow.BorderOpacity = 0;
            this.arrow.FillColor = System.Drawing.Color.Empty;
            this.arrow.FillOpacity = 0;
            this.arrow.PixelsPerSecond = 200D;
            this.arrow.StopAnimationOnOutOfBounds = false;
            this.arrow.Stopping += new DevExpress.CodeRush.PlugInCore.GdiAnimationFrame.AnimationFrameEventHandler(this.arrow_Stopping);

            this.tmrRefreshDelay.Interval = 750;
            this.tmrRefreshDelay.Tick += new System.EventHandler(this.tmrRefreshDelay_Tick);
            // lblOpaqueIcon
            this.lblOpaqueIcon.Location = new System.Drawing.Point(363, 80);
            this.lblOpaqueIcon.Name = "lblOpaqueIcon";
            this.lblOpaqueIcon.Size = new System.Drawing.Size(36, 13);
            this.lblOpaqueIcon.TabIndex = 6;
            this.lblOpaqueIcon.Text = "opaque";
            // label13
            this.label13.Appearance.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.label13.Location = new System.Drawing.Point(102, 80);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(57, 13);
            this.label13.TabIndex = 5;
            this.label13.Text = "transparent";
            // lblPreview
            this.lblPreview.Location = new System.Drawing.Point(423, 28);
            this.lblPreview.Name = "lblPreview";
            this.lblPreview.Size = new System.Drawing.Size(38, 13);
            this.lblPreview.TabIndex = 3;
            this.lblPreview.Text = "Preview";
            // trkFlowBreakIconOpacity
            this.trkFlowBreakIconOpacity.EditValue = null;
            this.trkFlowBreakIconOpacity.Location = new System.Drawing.Point(102, 44);
            this.trkFlowBreakIconOpacity.Name = "trkFlowBreakIconOpacity";
            this.trkFlowBreakIconOpacity.Properties.AllowFocused = false;
            this.trkFlowBreakIconOpacity.Properties.Maximum = 255;
            this.trkFlowBreakIconOpacity.Properties.TickFrequency = 32;
            this.trkFlowBreakIconOpacity.Size = new System.Drawing.Size(297, 45);
            this.trkFlowBreakIconOpacity.TabIndex = 2;
            this.trkFlowBreakIconOpacity.ValueChanged += new System.EventHandler(this.trkFlowBreakIconOpacity_Scroll);
            // lblIconOpacity
            this.lblIconOpacity.Location = new System.Drawing.Point(14, 52);
            this.lblIconOpacity.Name = "lblIconOpacity";
            this.lblIconOpacity.Size = new System.Drawing.Size(65, 13);
            this.lblIconOpacity.TabIndex = 1;
            this.lblIconOpacity.Text = "Icon Opacity:";
            // pnlFlowBreakIconPreview
            this.pnlFlowBreakIconPreview.BorderColor = System.Drawing.SystemColors.ControlDark;
            this.pnlFlowBreakIconPreview.Location = new System.Drawing.Point(423, 44);
            this.pnlFlowBreakIconPreview.Name = "pnlFlowBreakIconPreview";
            this.pnlFlowBreakIconPreview.Size = new System.Drawing.Size(54, 40);
            this.pnlFlowBreakIconPreview.TabIndex = 4;
            this.pnlFlowBreakIconPreview.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlFlowBreakIconPreview_Paint);
            // chkEnabled
            this.chkEnabled.Location = new System.Drawing.Point(6, 5);
            this.chkEnabled.Name = "chkEnabled";
            this.chkEnabled.Properties.Caption = "Enabled";
            this.chkEnabled.Size = new System.Drawing.Size(75, 18);
            this.chkEnabled.TabIndex = 0;
            this.chkEnabled.CheckedChanged += new System.EventHandler(this.chkEnabled_CheckedChanged);
            // chkQuickEnable
            this.chkQuickEnable.AutoSize = true;
            this.chkQuickEnable.Location = new System.Drawing.Point(354, 323);
            this.chkQuickEnable.Name = "chkQuickEnable";
            this.chkQuickEnable.Size = new System.Drawing.Size(83, 17);
            this.chkQuickEnable.TabIndex = 26;
            this.chkQuickEnable.Text = "Flow breaks";
            this.chkQuickEnable.Visible = false;
            // OptFlowBreak
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.chkQuickEnable);
            this.Controls.Add(this.chkEnabled);
            this.Controls.Add(this.pnlFlowBreakIconPreview);
            this.Controls.Add(this.lblOpaqueIcon);
            this.Controls.Add(this.label13);
            this.Controls.Add(this.lblPreview);
            this.Controls.Add(this.trkFlowBreakIconOpacity);
            this.Controls.Add(this.lblIconOpacity);
            this.Controls.Add(this.pnlPreview);
            this.Controls.Add(this.clrCustomArrowColor);
            this.Controls.Add(this.lblOpaqueFill);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.lblOpaqueBorder);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.lblArrowPreview);
            this.Controls.Add(this.trkFillOpacity);
            this.Controls.Add(this.trkBorderOpacity);
            this.Controls.Add(this.rbnCustomColor);
            this.Controls.Add(this.rbnMatchFlowBreakIconColors);
            this.Controls.Add(this.lblColor);
            this.Controls.Add(this.lblFillOpacity);
            this.Controls.Add(this.lblBorderOpacity);
            this.Controls.Add(this.lblFast);
            this.Controls.Add(this.lblSlow);
            this.Controls.Add(this.lblPixelsPerSecond);
            this.Controls.Add(this.trkArrowSpeed);
            this.Controls.Add(this.lblArrowSpeed);
            this.Name = "OptFlowBreak";
            this.CommitChanges += new OptionsPage.CommitChangesEventHandler(this.OptFlowBreak_CommitChanges);
            this.PreparePage += new OptionsPage.PreparePageEventHandler(this.OptFlowBreak_PreparePage);
            this.CancelChanges += new OptionsPage.CancelChangesEventHandler(this.OptFlowBreak_CancelChanges);
            this.RestoreDefaults += new OptionsPage.RestoreDefaultsEventHandler(this.OptFlowBreak_RestoreDefaults);
            ((System.ComponentModel.ISupportInitialize)(this.trkArrowSpeed.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trkArrowSpeed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbnMatchFlowBreakIconColors.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbnCustomColor.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.clrCustomArrowColor.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trkBorderOpacity.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trkBorderOpacity)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trkFillOpacity.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trkFillOpacity)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.arrow)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trkFlowBreakIconOpacity.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trkFlowBreakIconOpacity)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnabled.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        /// <summary>
        /// The timer and arrow are stopped through ShutdownAnimation before the timer is disposed.
        /// </summary>
        protected override void Dispose(bool aDisposing) {
            if(aDisposing && components != null) {
                components.Dispose();
            }
            if(aDisposing) {
                ShutdownAnimation();
                tmrRefreshDelay.Dispose();
            }
            base.Dispose(aDisposing);
        }
        void InitializeQuickSettingProvider()
        {
            // Wires the quick setting to the hidden chkQuickEnable; Category and Index choose
            // where it is listed.
            QuickSettingProvider = new OptionsPageQuickSettingProvider();
            QuickSettingProvider.SettingVisualizer = chkQuickEnable;
            QuickSettingProvider.PrepareControls += new EventHandler(ehPrepareQuickSettingControls);
            QuickSettingProvider.CommitChanges += new OptionsPageQuickSettingProvider.CommitChangesEventHandler(ehQuickSettingProviderCommitChanges);
            QuickSettingProvider.RestoreDefaults += new OptionsPageQuickSettingProvider.RestoreDefaultsEventHandler(ehQuickSettingProviderRestoreDefaults);
            QuickSettingProvider.Category = "Visualize";
            QuickSettingProvider.Index = 3;
        }
        protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea)
        {
            Reload(ea);
        }
        void Reload(OptionsPageStorageEventArgs ea)
        {
            // The finally block clears the flag even if a storage read throws, so previews are not
            // left permanently blocked.
            _Loading = true;
            try
            {
                // Both previews use the editor background colour, so they show what the editor
                // will.
                pnlPreview.BackColor = CodeRush.VSSettings.BackgroundColor;
                pnlFlowBreakIconPreview.BackColor = pnlPreview.BackColor;
                trkArrowSpeed.Value = ea.Storage.ReadInt32("Preferences", "ArrowSpeed", 200);
                trkBorderOpacity.Value = ea.Storage.ReadInt32("Preferences", "BorderOpacity", 128);
                trkFillOpacity.Value = ea.Storage.ReadInt32("Preferences", "FillOpacity", 70);
                rbnMatchFlowBreakIconColors.Checked = ea.Storage.ReadBoolean("Preferences", "MatchIconColors", true);
                // The radio pair is set explicitly so exactly one of them ends up checked.
                rbnCustomColor.Checked = !rbnMatchFlowBreakIconColors.Checked;
                clrCustomArrowColor.Color = ea.Storage.ReadColor("Preferences", "CustomColor", SystemColors.WindowText);
                chkEnabled.Checked = ea.Storage.ReadBoolean("Preferences", "Enabled", BOOL_DefaultEnabled);

                // The slider holds the inverse of the stored value: a stored 165, the default,
                // becomes a slider value of 255 - 165 = 90.
                trkFlowBreakIconOpacity.Value = 255 - ea.Storage.ReadInt32("Preferences", "FlowBreakIconOpacity", 165);
                // Runs while _Loading is still set, so change events raised here do not queue a
                // preview.
                EnableCustomColorSwatch();
                UpdatePixelsPerSecondLabel();
                EnableControls(chkEnabled.Checked);
            }
            finally
            {
                _Loading = false;
            }
        }
        void ehQuickSettingProviderRestoreDefaults(object sender, QuickSettingProviderRestoreDefaultsEventArgs args)
        {
            // If the visualizer is not a CheckEdit, the restore does nothing.
            CheckEdit editChkEnabled = GetQuickSettingEnabledCheckBox(args.Visualizer);
            if (editChkEnabled == null)
                return;

            editChkEnabled.Checked = BOOL_DefaultEnabled;
        }
        CheckEdit GetQuickSettingEnabledCheckBox(Control rootControl)
        {
            return rootControl as CheckEdit;
        }
        void ehQuickSettingProviderCommitChanges(object sender, QuickSettingProviderCommitChangesEventArgs args)
        {
            CheckEdit editChkEnabled = GetQuickSettingEnabledCheckBox(args.Visualizer);
            if (editChkEnabled == null)
                return;

            bool isEnabled = editChkEnabled.Checked;

            // Writes to storage directly instead of through the page controls, then asks the
            // options system to reload this page by its full name.
            using (var storage = CodeRush.Options.GetStorage(this))
            {
                storage.WriteBoolean("Preferences", "Enabled", isEnabled);
            }

            CodeRush.Options.Reload(this.FullName);
        }
        void ehPrepareQuickSettingControls(object sender, EventArgs e)
        {
            using (var storage = CodeRush.Options.GetStorage(this))
            {
                // Copies the stored Enabled value into the visualizer before it is shown.
                chkQuickEnable.Checked = storage.ReadBoolean("Preferences", "Enabled", BOOL_DefaultEnabled);
            }
        }
        void EnableCustomColorSwatch() {
            clrCustomArrowColor.Enabled = rbnCustomColor.Checked;
        }
        private void OptFlowBreak_PreparePage(object sender, OptionsPageStorageEventArgs ea) {
            // Must be computed before Reload, because painting the icon preview positions the
            // image with this rectangle.
            _PreviewRect = new Rectangle((pnlFlowBreakIconPreview.Width / 2) - 8, (pnlFlowBreakIconPreview.Height / 2) - 8, 16, 16);
            Reload(ea);
        }
        private void rbnMatchFlowBreakIconColors_Click(object sender, System.EventArgs e) {
        }
        private void OptFlowBreak_CommitChanges(object sender, OptionsPageStorageEventArgs ea) {
            // The running animation and any pending refresh are stopped before the values are
            // written.
            ShutdownAnimation();
            ea.Storage.WriteInt32("Preferences", "ArrowSpeed", trkArrowSpeed.Value);
            ea.Storage.WriteInt32("Preferences", "BorderOpacity", trkBorderOpacity.Value);
            ea.Storage.WriteInt32("Preferences", "FillOpacity", trkFillOpacity.Value);
            ea.Storage.WriteBoolean("Preferences", "MatchIconColors", rbnMatchFlowBreakIconColors.Checked);
            ea.Storage.WriteColor("Preferences", "CustomColor", clrCustomArrowColor.Color);
            ea.Storage.WriteBoolean("Preferences", "Enabled", chkEnabled.Checked);
            // Reverses the mapping in Reload: a slider value of 90 is stored as 165.
            ea.Storage.WriteInt32("Preferences", "FlowBreakIconOpacity", 255 - trkFlowBreakIconOpacity.Value);
        }
        private void OptFlowBreak_RestoreDefaults(object sender, OptionsPageEventArgs ea) {
            // These values match Reload's fallbacks, with 90 = 255 - 165 for the icon slider.
            // _Loading is not set here, so the resulting change events may queue a preview
            // refresh.
            chkEnabled.Checked = true;
            trkArrowSpeed.Value = 200;
            trkBorderOpacity.Value = 128;
            trkFillOpacity.Value = 70;
            trkFlowBreakIconOpacity.Value = 90;
            rbnMatchFlowBreakIconColors.Checked = true;
            clrCustomArrowColor.Color = SystemColors.WindowText;
            EnableControls(chkEnabled.Checked);
            EnableCustomColorSwatch();
            UpdatePixelsPerSecondLabel();
        }
        /// <summary>
        /// Stops any running arrow first, so only one runs at a time. When Enabled is off it
        /// returns after stopping, and the Stopping handler then clears the panel.
        /// </summary>
        void DoRefreshPreview()
        {
            if (_Loading)
                return;

            if (arrow.IsActive)
                arrow.Stop();

            if (!chkEnabled.Checked)
                return;

            arrow.PixelsPerSecond = trkArrowSpeed.Value;
            arrow.BorderOpacity = trkBorderOpacity.Value;
            arrow.FillOpacity = trkFillOpacity.Value;
            Color arrowColor;
            // Matching icon colours uses a fixed base colour. Either base is then lightened by 50
            // for the fill and darkened by 70 for the border.
            if (rbnMatchFlowBreakIconColors.Checked)
                arrowColor = Color.FromArgb(215, 115, 75);
            else
                arrowColor = clrCustomArrowColor.Color;
            arrow.FillColor = CodeRush.Color.AdjustBrightness(arrowColor, 50);
            arrow.BorderColor = CodeRush.Color.AdjustBrightness(arrowColor, -70);
            PointF startPoint;
            PointF endPoint;
            // Next(10) returns 0 to 9, so 6 to 9 (four outcomes in ten) send the arrow from a
            // random point on the top edge to one on the bottom. Otherwise it runs from the left
            // edge to the right at random heights.
            System.Random rnd = new Random(DateTime.Now.Millisecond);
            if (rnd.Next(10) > 5)
            {
                startPoint = new PointF(rnd.Next(pnlPreview.Width), 0);
                endPoint = new PointF(rnd.Next(pnlPreview.Width), pnlPreview.Height);
            } else
            {
                startPoint = new PointF(0, rnd.Next(pnlPreview.Height));
                endPoint = new PointF(pnlPreview.Width, rnd.Next(pnlPreview.Height));
            }
            // Passing Handle requires the panel's window handle, and WinForms creates it if it
            // does not exist yet.
            arrow.Start(pnlPreview.Handle, startPoint, endPoint);
        }
        void UpdatePixelsPerSecondLabel()
        {
            lblPixelsPerSecond.Text = string.Format("{0} pixels/second", trkArrowSpeed.Value);
        }
        private void trkArrowSpeed_ValueChanged(object sender, System.EventArgs e)
        {
            // The label updates at once, while the animation waits for the timer.
            UpdatePixelsPerSecondLabel();
            NeedToRefreshPreview();
        }
        private void arrow_Stopping(GdiAnimationFrame animationFrame)
        {
            pnlPreview.Invalidate();
        }
        private void RefreshPreview(object sender, System.EventArgs e)
        {
            NeedToRefreshPreview();
        }
        void NeedToRefreshPreview()
        {
            // Nothing is queued while loading or while Enabled is off.
            if (_Loading || !chkEnabled.Checked)
                return;
            tmrRefreshDelay.Start();
        }
        private void tmrRefreshDelay_Tick(object sender, System.EventArgs e)
        {
            // Enabled is checked again because it may have been cleared while the timer was
            // waiting.
            tmrRefreshDelay.Stop();
            if (!chkEnabled.Checked)
                return;
            DoRefreshPreview();
        }
        void ShutdownAnimation()
        {
            tmrRefreshDelay.Stop();
            arrow.Stop();
        }
        private void OptFlowBreak_CancelChanges(object sender, OptionsPageStorageEventArgs ea)
        {
            ShutdownAnimation();
        }
        private void DrawOverlayTransparentRect(Graphics graphics, Color color, int opacity, Rectangle rect)
        {
            using (Brush brush = new SolidBrush(Color.FromArgb(opacity, color)))
            {
                // The overlay is inset against the image: for a 16x16 rectangle at (19, 12) it
                // covers (19, 13) at size 15x14. Smoothing is turned off so its edges stay hard.
                Rectangle overlayRect = new Rectangle(rect.Left, rect.Top + 1, rect.Width - 1, rect.Height - 2);
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
                graphics.FillRectangle(brush, overlayRect);
            }
        }
        /// <summary>
        /// Clears the panel inside its 1-pixel border, draws the image, then covers it with
        /// background colour at alpha 255 - opacity. A slider value of 255 leaves the icon
        /// untouched, and 0 hides it completely. When Enabled is off, only the blank background is
        /// drawn.
        /// </summary>
        public void PaintImagePreview(Graphics graphics, int imageIndex, int opacity)
        {
            using (Brush brush = new SolidBrush(CodeRush.VSSettings.BackgroundColor))
            {
                graphics.FillRectangle(brush, 1, 1, pnlFlowBreakIconPreview.Width - 2, pnlFlowBreakIconPreview.Height - 2);
                if (!chkEnabled.Checked)
                    return;
                CodeRush.Resources.DrawSourceModelImage(graphics, _PreviewRect.X, _PreviewRect.Y, imageIndex);
                DrawOverlayTransparentRect(graphics, CodeRush.VSSettings.BackgroundColor, 255 - opacity, _PreviewRect);
            }
        }
        private void pnlFlowBreakIconPreview_Paint(object sender, PaintEventArgs e)
        {
            PaintImagePreview(e.Graphics, 81, trkFlowBreakIconOpacity.Value);
        }
        /// <summary>
        /// The colour swatch needs both the enabled state and the custom-colour radio, matching
        /// EnableCustomColorSwatch.
        /// </summary>
        public void EnableControls(bool shouldEnable)
        {
            lblFast.Enabled = shouldEnable;
            lblSlow.Enabled = shouldEnable;
            lblColor.Enabled = shouldEnable;
            lblPreview.Enabled = shouldEnable;
            lblArrowSpeed.Enabled = shouldEnable;
            lblOpaqueFill.Enabled = shouldEnable;
            lblOpaqueIcon.Enabled = shouldEnable;
            lblFillOpacity.Enabled = shouldEnable;
            lblIconOpacity.Enabled = shouldEnable;
            lblOpaqueBorder.Enabled = shouldEnable;
            lblBorderOpacity.Enabled = shouldEnable;
            lblBorderOpacity.Enabled = shouldEnable;
            lblPixelsPerSecond.Enabled = shouldEnable;
            lblArrowPreview.Enabled = shouldEnable;
            trkArrowSpeed.Enabled = shouldEnable;
            trkFillOpacity.Enabled = shouldEnable;
            trkBorderOpacity.Enabled = shouldEnable;
            trkFlowBreakIconOpacity.Enabled = shouldEnable;
            rbnCustomColor.Enabled = shouldEnable;
            rbnMatchFlowBreakIconColors.Enabled = shouldEnable;
            clrCustomArrowColor.Enabled = shouldEnable && rbnCustomColor.Checked;
        }
        private void chkEnabled_CheckedChanged(object sender, System.EventArgs e)
        {
            EnableControls(chkEnabled.Checked);
            // Refresh repaints immediately, so the icon preview appears or blanks in step with the
            // checkbox.
            pnlFlowBreakIconPreview.Refresh();
        }
        private void trkFlowBreakIconOpacity_Scroll(object sender, System.EventArgs e)
        {
            pnlFlowBreakIconPreview.Refresh();
        }
        private void pnlPreview_Paint(object sender, PaintEventArgs e)
        {
            // Painting over the whole client area with the back colour removes arrow frames left
            // on the panel.
            Brush brush = new SolidBrush(pnlPreview.BackColor);
            e.Graphics.FillRectangle(brush, pnlPreview.ClientRectangle);
            brush.Dispose();
        }

        /// <summary>
        /// Both radios use this handler, so switching either one re-evaluates the swatch and queues
        /// a preview.
        /// </summary>
        private void rbnMatchFlowBreakIconColors_CheckedChanged(object sender, System.EventArgs e)
        {
            EnableCustomColorSwatch();
            NeedToRefreshPreview();
        }
    }
}
