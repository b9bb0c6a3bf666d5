namespace JalmeVo
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using DevExpress.CodeRush.UserControls;
	using DevExpress.ZenmeRix.Controls.XtraEditors;
	using DevExpress.CodeRush.Core;
	using Margins=System.Windows.Forms.Padding;

	public class SmartTagAppearanceSettings : UserControl
	{
		private global::System.Windows.Forms.Label label16;
		private global::System.Windows.Forms.Label label17;
		private global::DevExpress.ZenmeRix.Controls.XtraEditors.TrackBarControl trbOpacity;
		private global::System.Windows.Forms.Label label1;
		private global::DevExpress.CodeRush.UserControls.ColorSettingSwatch cswCircleColor;
		private global::DevExpress.CodeRush.UserControls.ColorSettingSwatch cswBorderColor;
		private global::System.Windows.Forms.Label lblBorderColor;
		private global::System.Windows.Forms.Label lblCircleColor;
		private global::System.Windows.Forms.Label lblPreview;
		
		//UserControl overrides dispose to clean up the component list.
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}
	
		#region Windows Form Designer generated code
		
		// Required by the Windows Form Designer
		private System.ComponentModel.Container components;
		
		// NOTE: The following procedure is required by the Windows Form Designer
		// It can be modified using the Windows Form Designer.  
		// Do not modify it using the code editor.
		private void InitializeComponent()
		{
			this.label16 = new System.Windows.Forms.Label();
			this.label17 = new System.Windows.Forms.Label();
			this.trbOpacity = new DevExpress.ZenmeRix.Controls.XtraEditors.TrackBarControl();
			this.label1 = new System.Windows.Forms.Label();
			this.cswCircleColor = new DevExpress.CodeRush.UserControls.ColorSettingSwatch();
			this.cswBorderColor = new DevExpress.CodeRush.UserControls.ColorSettingSwatch();
			this.lblBorderColor = new System.Windows.Forms.Label();
			this.lblCircleColor = new System.Windows.Forms.Label();
			this.lblPreview = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.trbOpacity)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cswCircleColor.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cswCircleColor)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cswBorderColor.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cswBorderColor)).BeginInit();
			this.SuspendLayout();
			// 
			// label16
			// 
			this.label16.AutoSize = true;
			this.label16.Location = new System.Drawing.Point(165, 100);
			this.label16.Name = "label16";
			this.label16.Size = new System.Drawing.Size(42, 16);
			this.label16.TabIndex = 46;
			this.label16.Text = "opaque";
			this.label16.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label17
			// 
			this.label17.AutoSize = true;
			this.label17.ForeColor = System.Drawing.SystemColors.ControlDark;
			this.label17.Location = new System.Drawing.Point(81, 100);
			this.label17.Name = "label17";
			this.label17.Size = new System.Drawing.Size(61, 16);
			this.label17.TabIndex = 45;
			this.label17.Text = "transparent";
			this.label17.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// trbOpacity
			// 
			this.trbOpacity.Location = new System.Drawing.Point(72, 65);
			this.trbOpacity.Name = "trbOpacity";
			this.trbOpacity.Properties.LargeChange = 25;
			this.trbOpacity.Properties.Maximum = 255;
			this.trbOpacity.Properties.SmallChange = 25;
			this.trbOpacity.Properties.TickFrequency = 15;
			this.trbOpacity.Size = new System.Drawing.Size(140, 45);
			this.trbOpacity.TabIndex = 44;
			this.trbOpacity.ValueChanged += new System.EventHandler(this.ColorSwatch_ColorChange);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(4, 68);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(46, 16);
			this.label1.TabIndex = 43;
			this.label1.Text = "Opacity:";
			// 
			// cswCircleColor
			// 
			this.cswCircleColor.BindingGroup = "ZenmeRix Smart Tag";
			this.cswCircleColor.BindingSetting = "Circle";
			this.cswCircleColor.Color = System.Drawing.Color.LightCoral;
			this.cswCircleColor.Cursor = System.Windows.Forms.Cursors.Hand;
			this.cswCircleColor.DropDownOnMouseHover = false;
			this.cswCircleColor.EditValue = "";
			this.cswCircleColor.InternalCloseOnLostFocus = true;
			this.cswCircleColor.InternalCloseOnOuterMouseClick = true;
			this.cswCircleColor.Location = new System.Drawing.Point(80, 33);
			this.cswCircleColor.Name = "cswCircleColor";
			this.cswCircleColor.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cswCircleColor.Properties.PopupSizeable = false;
			this.cswCircleColor.Properties.ShowPopupCloseButton = false;
			this.cswCircleColor.ShowColorName = false;
			this.cswCircleColor.Size = new System.Drawing.Size(128, 19);
			this.cswCircleColor.TabIndex = 41;
			this.cswCircleColor.ToolTip = null;
			this.cswCircleColor.Closed += new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ClosedEventHandler(this.ColorSwatch_Closed);
			this.cswCircleColor.ColorChange += new System.EventHandler(this.ColorSwatch_ColorChange);
			// 
			// cswBorderColor
			// 
			this.cswBorderColor.BindingGroup = "ZenmeRix Smart Tag";
			this.cswBorderColor.BindingSetting = "Border";
			this.cswBorderColor.Color = System.Drawing.Color.Red;
			this.cswBorderColor.Cursor = System.Windows.Forms.Cursors.Hand;
			this.cswBorderColor.DropDownOnMouseHover = false;
			this.cswBorderColor.EditValue = "";
			this.cswBorderColor.InternalCloseOnLostFocus = true;
			this.cswBorderColor.InternalCloseOnOuterMouseClick = true;
			this.cswBorderColor.Location = new System.Drawing.Point(80, 9);
			this.cswBorderColor.Name = "cswBorderColor";
			this.cswBorderColor.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cswBorderColor.Properties.PopupSizeable = false;
			this.cswBorderColor.Properties.ShowPopupCloseButton = false;
			this.cswBorderColor.ShowColorName = false;
			this.cswBorderColor.Size = new System.Drawing.Size(128, 19);
			this.cswBorderColor.TabIndex = 39;
			this.cswBorderColor.ToolTip = null;
			this.cswBorderColor.Closed += new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ClosedEventHandler(this.ColorSwatch_Closed);
			this.cswBorderColor.ColorChange += new System.EventHandler(this.ColorSwatch_ColorChange);
			// 
			// lblBorderColor
			// 
			this.lblBorderColor.AutoSize = true;
			this.lblBorderColor.Location = new System.Drawing.Point(4, 12);
			this.lblBorderColor.Name = "lblBorderColor";
			this.lblBorderColor.Size = new System.Drawing.Size(41, 16);
			this.lblBorderColor.TabIndex = 40;
			this.lblBorderColor.Text = "Border:";
			// 
			// lblCircleColor
			// 
			this.lblCircleColor.AutoSize = true;
			this.lblCircleColor.Location = new System.Drawing.Point(4, 36);
			this.lblCircleColor.Name = "lblCircleColor";
			this.lblCircleColor.Size = new System.Drawing.Size(36, 16);
			this.lblCircleColor.TabIndex = 42;
			this.lblCircleColor.Text = "Circle:";
			// 
			// lblPreview
			// 
			this.lblPreview.BackColor = System.Drawing.Color.White;
			this.lblPreview.Location = new System.Drawing.Point(8, 124);
			this.lblPreview.Name = "lblPreview";
			this.lblPreview.Size = new System.Drawing.Size(88, 24);
			this.lblPreview.TabIndex = 47;
			this.lblPreview.Paint += new System.Windows.Forms.PaintEventHandler(this.lblPreview_Paint);
			// 
			// SmartTagAppearanceSettings
			// 
			this.Controls.Add(this.lblPreview);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.cswCircleColor);
			this.Controls.Add(this.cswBorderColor);
			this.Controls.Add(this.lblBorderColor);
			this.Controls.Add(this.lblCircleColor);
			this.Controls.Add(this.label16);
			this.Controls.Add(this.label17);
			this.Controls.Add(this.trbOpacity);
			this.Name = "SmartTagAppearanceSettings";
			this.Size = new System.Drawing.Size(236, 156);
			this.Load += new System.EventHandler(this.UpdatePreview);
			((System.ComponentModel.ISupportInitialize)(this.trbOpacity)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cswCircleColor.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cswCircleColor)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cswBorderColor.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cswBorderColor)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		public SmartTagAppearanceSettings()
		{
			//This call is required by the Windows Form Designer.
			InitializeComponent();
			// Apply preview background color setting
			if (CodeRush.Initialized && CodeRush.VSSettings != null)
				lblPreview.BackColor = CodeRush.VSSettings.BackgroundColor;
			// Adjust preview control size
			SetPreviewSize();
		}
		void UpdatePreview(object sender, EventArgs e)
		{
			lblPreview.Refresh();
		}
		private void lblPreview_Paint(object sender, PaintEventArgs e)
		{
			ShowPreview(e.Graphics, lblPreview);
		}

		private void ColorSwatch_Closed(object sender, DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ClosedEventArgs e)
		{
			lblPreview.Refresh();
		}
		private void ColorSwatch_ColorChange(object sender, EventArgs e)
		{
			lblPreview.Refresh();
		}
		public void ShowPreview()
		{
			using (Graphics grfx = lblPreview.CreateGraphics())
			{
				ShowPreview(grfx, lblPreview);
			}
		}

		public void ShowPreview(Graphics grfx, Label lblPreview)
		{
			SmartTagPainting.DrawButton(grfx, lblPreview.ClientRectangle, false, true, BorderColor, CircleColor, CircleOpacity);
		}

		public void ResetColors(Color borderColor, Color circleColor, int circleOpacity)
		{
			this.BorderColor = borderColor;
			this.CircleColor = circleColor;
			this.CircleOpacity = circleOpacity;
			lblPreview.Refresh();
		}

		public void SetPreviewSize()
		{
			lblPreview.Size = Size.Round(SmartTagPainting.GetBestSize(lblPreview.Size));
		}
		public void SetParentOptionsPage(OptionsPage page)
		{
			if (page == null) return;
			
			cswCircleColor.OptionsPage = page;
			cswBorderColor.OptionsPage = page;
		}
		public Label GetPreviewControl()
		{
			Label lblPreview = new Label();
			lblPreview.BackColor = Color.White;
			// Apply preview background color setting
			if (CodeRush.Initialized && CodeRush.VSSettings != null)
				lblPreview.BackColor = CodeRush.VSSettings.BackgroundColor;
			lblPreview.Name = "lblPreview";
			lblPreview.Size = new System.Drawing.Size(88, 24);
			lblPreview.Size = Size.Round(SmartTagPainting.GetBestSize(lblPreview.Size));
			lblPreview.Paint += delegate(object sender, PaintEventArgs e)
			{
				ShowPreview(e.Graphics, lblPreview);
			};
			return lblPreview;
		}
		public Color BorderColor
		{
			get { return cswBorderColor.Color; } 
			set { cswBorderColor.Color = value; }
		}
		public Color CircleColor
		{
			get { return cswCircleColor.Color; }
			set { cswCircleColor.Color = value; }
		}
		public int CircleOpacity
		{
			get { return trbOpacity.Value; }
			set { trbOpacity.Value = value; }
		}
	}
}
