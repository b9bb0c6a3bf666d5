/*
 * A user control that edits the line colour, fill colour and fill opacity of the target picker and
 * draws a live preview. A lazily created TargetPickerAppearance is the model behind the controls.
 * UpdateControls copies the model into the controls, and UpdatePickerAppearance copies the
 * controls back into the model. The control change events and the preview's Paint event both copy
 * the controls into the model and then redraw the preview with TargetPicker.Paint. SaveOptions
 * writes the model to storage and then pushes a freshly loaded copy into the global
 * TargetPicker.Appearance.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using DevExpress.CodeRush.UserControls;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace Refactor_Engine {
    public class TargetPickerAppearanceSettings : XtraUserControl {
        #region Private Data Members
        /// <summary>
        /// Reached only through the PickerAppearance property, which creates it on first use.
        /// </summary>
        private TargetPickerAppearance _PickerAppearance;
        #endregion
        #region Constructor
        public TargetPickerAppearanceSettings() {
            InitializeComponent();
        }
        #endregion
        #region Dispose
        protected override void Dispose(bool disposing) {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Setting LineColor raises ColorChange, which runs UpdatePreview and then
        /// UpdatePickerAppearance. Without the flag, the swatch's stale FillColor would be copied
        /// over the model's newly loaded FillColor before the next line sets it.
        /// </summary>
        private void UpdateControls() {
            _UpdatingControls = true;
            LineColor = PickerAppearance.LineColor;
            FillColor = PickerAppearance.FillColor;
            FillOpacity = PickerAppearance.FillOpacity;
            _UpdatingControls = false;
        }
        private void UpdateTargetPicker() {
            UpdateTargetPicker(PickerAppearance);
        }
        private void UpdatePickerAppearance() {
            if (_UpdatingControls)
                return;
            PickerAppearance.LineColor = LineColor;
            PickerAppearance.FillColor = FillColor;
            PickerAppearance.FillOpacity = FillOpacity;
        }
        /// <summary>
        /// A null appearance leaves the current TargetPicker.Appearance unchanged.
        /// </summary>
        private static void UpdateTargetPicker(TargetPickerAppearance appearance) {
            if (appearance != null)
                TargetPicker.Appearance = appearance;
        }
        #endregion
        #region Public Interface
        public void LoadOptions(DecoupledStorage storage) {
            PickerAppearance.LoadFrom(storage);
            UpdateControls();
        }
        /// <summary>
        /// Controls are copied into the appearance first, so edits not yet flushed by a change
        /// event are still saved and then applied to the marker.
        /// </summary>
        public void SaveOptions(DecoupledStorage storage) {
            UpdatePickerAppearance();
            PickerAppearance.SaveTo(storage);
            // This assigns a new appearance loaded from storage rather than this control's own
            // instance, so later edits here do not touch the global object.
            SetupPickerOptions(storage);
        }
        public void ResetColors() {
            PickerAppearance.ResetToDefaults();
            UpdateControls();
            ShowPreview();
        }
        public void ShowPreview() {
            // Draws at once, outside the paint cycle. The Graphics object is disposed by the using
            // block.
            using (Graphics g = lblPreview.CreateGraphics()) {
                ShowPreview(g);
            }
        }
        public void ShowPreview(Graphics g) {
            // DrawRectangle covers width+1 by height+1 pixels, so a 237x32 label gets the
            // rectangle (0,0,236,31) to fit inside it. The fill area at (2,2) with size 233x28
            // then leaves a one-pixel gap inside the border.
            Rectangle BorderRect = new Rectangle(0, 0, lblPreview.Size.Width - 1, lblPreview.Size.Height - 1);
            using (Pen pen = new Pen(SystemColors.ControlDark)) {
                g.DrawRectangle(pen, BorderRect);
            }

            Rectangle PreviewRect = new Rectangle(2, 2, lblPreview.Size.Width - 4, lblPreview.Size.Height - 4);
            TargetPickerAppearance appearance = PickerAppearance;
            TargetPicker.Paint(g, PreviewRect, appearance);
        }
        /// <summary>
        /// Static, so it can apply stored settings without a control. A null storage returns with
        /// nothing changed.
        /// </summary>
        public static void SetupPickerOptions(DecoupledStorage storage) {
            if (storage == null)
                return;
            TargetPickerAppearance appearance = new TargetPickerAppearance();
            appearance.LoadFrom(storage);
            UpdateTargetPicker(appearance);
        }
        #endregion
        #region Public Properties
        public Color LineColor {
            get { return cswLineColor.Color; }
            set { cswLineColor.Color = value; }
        }
        public Color FillColor {
            get { return cswFillColor.Color; }
            set { cswFillColor.Color = value; }
        }
        /// <summary>
        /// The track bar's Maximum is 255 in InitializeComponent. Its labels run from transparent
        /// to opaque.
        /// </summary>
        public int FillOpacity {
            get { return trbFillOpacity.Value; }
            set { trbFillOpacity.Value = value; }
        }
        #endregion
        #region Private Properties
        private TargetPickerAppearance PickerAppearance {
            get {
                if (_PickerAppearance == null)
                    _PickerAppearance = new TargetPickerAppearance();
                return _PickerAppearance;
            }
        }
        #endregion
        #region Event Handlers
        /// <summary>
        /// Wired to both swatches' ColorChange, the track bar's ValueChanged and the control's Load
        /// event.
        /// </summary>
        private void UpdatePreview(object sender, EventArgs e) {
            UpdatePickerAppearance();
            lblPreview.Refresh();
        }
        /// <summary>
        /// The model is synced before drawing, so the preview always shows the current control
        /// values.
        /// </summary>
        private void lblPreview_Paint(object sender, PaintEventArgs e) {
            UpdatePickerAppearance();
            ShowPreview(e.Graphics);
        }
        #endregion
        #region Fields
        /// <summary>
        /// True only while UpdateControls is writing into the controls.
        /// </summary>
        private bool _UpdatingControls;
        #endregion
        #region Fields - Designer
        private System.ComponentModel.Container components = null;
        private Label label15;
        private Label label14;
        private TrackBarControl trbFillOpacity;
        private Label lblFillOpacity;
        private ColorSwatch cswFillColor;
        private Label lblLineColor;
        private Label lblFillColor;
        private ColorSwatch cswLineColor;
        private LabelControl lblPreview;

        #region Component Designer generated code
        private TableLayoutPanel tableLayoutPanel1;
        private void InitializeComponent() {
            this.label15 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.trbFillOpacity = new DevExpress.ZenmeRix.Controls.XtraEditors.TrackBarControl();
            this.lblFillOpacity = new System.Windows.Forms.Label();
            this.cswFillColor = new DevExpress.CodeRush.UserControls.ColorSwatch();
            this.lblLineColor = new System.Windows.Forms.Label();
            this.lblFillColor = new System.Windows.Forms.Label();
            this.cswLineColor = new DevExpress.CodeRush.UserControls.ColorSwatch();
            this.lblPreview = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)(this.trbFillOpacity)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trbFillOpacity.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cswFillColor.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cswLineColor.Properties)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label15
            // 
            this.label15.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label15.AutoSize = true;
            this.label15.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label15.Location = new System.Drawing.Point(190, 107);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(50, 16);
            this.label15.TabIndex = 0;
            this.label15.Text = "opaque";
            this.label15.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.label14.Location = new System.Drawing.Point(84, 107);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(74, 16);
            this.label14.TabIndex = 0;
            this.label14.Text = "transparent";
            this.label14.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // trbFillOpacity
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.trbFillOpacity, 2);
            this.trbFillOpacity.EditValue = null;
            this.trbFillOpacity.Location = new System.Drawing.Point(84, 59);
            this.trbFillOpacity.Name = "trbFillOpacity";
            this.trbFillOpacity.Properties.AllowFocused = false;
            this.trbFillOpacity.Properties.LargeChange = 25;
            this.trbFillOpacity.Properties.Maximum = 255;
            this.trbFillOpacity.Properties.SmallChange = 25;
            this.trbFillOpacity.Properties.TickFrequency = 15;
            this.trbFillOpacity.Size = new System.Drawing.Size(156, 45);
            this.trbFillOpacity.TabIndex = 12;
            this.trbFillOpacity.ValueChanged += new System.EventHandler(this.UpdatePreview);
            // 
            // lblFillOpacity
            // 
            this.lblFillOpacity.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.lblFillOpacity.AutoSize = true;
            this.lblFillOpacity.Location = new System.Drawing.Point(3, 56);
            this.lblFillOpacity.Name = "lblFillOpacity";
            this.lblFillOpacity.Size = new System.Drawing.Size(75, 51);
            this.lblFillOpacity.TabIndex = 0;
            this.lblFillOpacity.Text = "Fill Opacity:";
            this.lblFillOpacity.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cswFillColor
            // 
            this.cswFillColor.Color = System.Drawing.Color.LightCoral;
            this.tableLayoutPanel1.SetColumnSpan(this.cswFillColor, 2);
            this.cswFillColor.Cursor = System.Windows.Forms.Cursors.Hand;
            this.cswFillColor.DropDownOnMouseHover = false;
            this.cswFillColor.EditValue = "";
            this.cswFillColor.InternalCloseOnLostFocus = true;
            this.cswFillColor.InternalCloseOnOuterMouseClick = true;
            this.cswFillColor.Location = new System.Drawing.Point(84, 31);
            this.cswFillColor.Name = "cswFillColor";
            this.cswFillColor.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cswFillColor.Properties.PopupSizeable = false;
            this.cswFillColor.Properties.ShowPopupCloseButton = false;
            this.cswFillColor.ShowColorName = false;
            this.cswFillColor.Size = new System.Drawing.Size(148, 23);
            this.cswFillColor.TabIndex = 11;
            this.cswFillColor.ToolTip = null;
            this.cswFillColor.ColorChange += new System.EventHandler(this.UpdatePreview);
            // 
            // lblLineColor
            // 
            this.lblLineColor.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.lblLineColor.AutoSize = true;
            this.lblLineColor.Location = new System.Drawing.Point(3, 0);
            this.lblLineColor.Name = "lblLineColor";
            this.lblLineColor.Size = new System.Drawing.Size(70, 28);
            this.lblLineColor.TabIndex = 0;
            this.lblLineColor.Text = "Line Color:";
            this.lblLineColor.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblFillColor
            // 
            this.lblFillColor.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.lblFillColor.AutoSize = true;
            this.lblFillColor.Location = new System.Drawing.Point(3, 28);
            this.lblFillColor.Name = "lblFillColor";
            this.lblFillColor.Size = new System.Drawing.Size(63, 28);
            this.lblFillColor.TabIndex = 0;
            this.lblFillColor.Text = "Fill Color:";
            this.lblFillColor.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cswLineColor
            // 
            this.cswLineColor.Color = System.Drawing.Color.Red;
            this.tableLayoutPanel1.SetColumnSpan(this.cswLineColor, 2);
            this.cswLineColor.Cursor = System.Windows.Forms.Cursors.Hand;
            this.cswLineColor.DropDownOnMouseHover = false;
            this.cswLineColor.EditValue = "";
            this.cswLineColor.InternalCloseOnLostFocus = true;
            this.cswLineColor.InternalCloseOnOuterMouseClick = true;
            this.cswLineColor.Location = new System.Drawing.Point(84, 3);
            this.cswLineColor.Name = "cswLineColor";
            this.cswLineColor.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cswLineColor.Properties.PopupSizeable = false;
            this.cswLineColor.Properties.ShowPopupCloseButton = false;
            this.cswLineColor.ShowColorName = false;
            this.cswLineColor.Size = new System.Drawing.Size(148, 23);
            this.cswLineColor.TabIndex = 10;
            this.cswLineColor.ToolTip = null;
            this.cswLineColor.ColorChange += new System.EventHandler(this.UpdatePreview);
            // 
            // lblPreview
            // 
            this.lblPreview.AutoSizeMode = DevExpress.ZenmeRix.Controls.XtraEditors.LabelAutoSizeMode.None;
            this.tableLayoutPanel1.SetColumnSpan(this.lblPreview, 3);
            this.lblPreview.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblPreview.Location = new System.Drawing.Point(3, 139);
            this.lblPreview.Margin = new System.Windows.Forms.Padding(3, 16, 3, 3);
            this.lblPreview.Name = "lblPreview";
            this.lblPreview.Size = new System.Drawing.Size(237, 32);
            this.lblPreview.TabIndex = 42;
            this.lblPreview.Paint += new System.Windows.Forms.PaintEventHandler(this.lblPreview_Paint);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 4;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.lblLineColor, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.lblPreview, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.cswLineColor, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.cswFillColor, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.trbFillOpacity, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.lblFillOpacity, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.lblFillColor, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.label15, 2, 3);
            this.tableLayoutPanel1.Controls.Add(this.label14, 1, 3);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 5;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(265, 197);
            this.tableLayoutPanel1.TabIndex = 43;
            // 
            // TargetPickerAppearanceSettings
            // 
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "TargetPickerAppearanceSettings";
            this.Size = new System.Drawing.Size(265, 197);
            this.Load += new System.EventHandler(this.UpdatePreview);
            ((System.ComponentModel.ISupportInitialize)(this.trbFillOpacity.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trbFillOpacity)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cswFillColor.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cswLineColor.Properties)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
        #endregion
    }
}
