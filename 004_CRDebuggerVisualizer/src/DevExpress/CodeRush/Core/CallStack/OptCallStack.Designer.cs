namespace DevExpress.CodeRush.Core.CallStack {
	partial class OptCallStack {
		private System.ComponentModel.IContainer components = null;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl labelControl1;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl labelControl2;
		private System.Windows.Forms.WebBrowser wbSamplePreview;
		private DevExpress.CodeRush.UserControls.ColorSettingList lbColors;

		private void InitializeComponent() {
			this.labelControl1 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.labelControl2 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.wbSamplePreview = new System.Windows.Forms.WebBrowser();
			this.lbColors = new DevExpress.CodeRush.UserControls.ColorSettingList();
			((System.ComponentModel.ISupportInitialize)(this.lbColors)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// LabelControl1
			// 
			this.labelControl1.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.labelControl1.Location = new System.Drawing.Point(10, 3);
			this.labelControl1.Name = "labelControl1";
			this.labelControl1.Size = new System.Drawing.Size(39, 13);
			this.labelControl1.TabIndex = 0;
			this.labelControl1.Text = "Colors:";
			// 
			// labelControl2
			// 
			this.labelControl2.Location = new System.Drawing.Point(10, 238);
			this.labelControl2.Name = "labelControl2";
			this.labelControl2.Size = new System.Drawing.Size(79, 13);
			this.labelControl2.TabIndex = 5;
			this.labelControl2.Text = "Sample preview:";
			// 
			// wbSamplePreview
			// 
			this.wbSamplePreview.AllowNavigation = false;
			this.wbSamplePreview.AllowWebBrowserDrop = false;
			this.wbSamplePreview.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.wbSamplePreview.IsWebBrowserContextMenuEnabled = false;
			this.wbSamplePreview.Location = new System.Drawing.Point(10, 256);
			this.wbSamplePreview.MinimumSize = new System.Drawing.Size(20, 20);
			this.wbSamplePreview.Name = "wbSamplePreview";
			this.wbSamplePreview.ScriptErrorsSuppressed = true;
			this.wbSamplePreview.Size = new System.Drawing.Size(514, 185);
			this.wbSamplePreview.TabIndex = 6;
			this.wbSamplePreview.TabStop = false;
			this.wbSamplePreview.WebBrowserShortcutsEnabled = false;
			// 
			// lbColors
			// 
			this.lbColors.BindingGroup = "Call Stack";
			this.lbColors.Location = new System.Drawing.Point(10, 22);
			this.lbColors.Name = "lbColors";
			this.lbColors.Size = new System.Drawing.Size(514, 210);
			this.lbColors.TabIndex = 7;
			this.lbColors.ColorChanged += new System.EventHandler(this.lbColors_ColorChanged);
			// 
			// OptCallStack
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Controls.Add(this.lbColors);
			this.Controls.Add(this.wbSamplePreview);
			this.Controls.Add(this.labelControl2);
			this.Controls.Add(this.labelControl1);
			this.Margin = new System.Windows.Forms.Padding(2);
			this.Name = "OptCallStack";
			this.Size = new System.Drawing.Size(527, 445);
			((System.ComponentModel.ISupportInitialize)(this.lbColors)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
