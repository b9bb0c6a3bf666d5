namespace FeatureAdvisor {
	partial class AdviceItemControl {
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.TableLayoutPanel headerLayout;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lb_Note;
		private System.Windows.Forms.PictureBox Icon;
		private ExpandButton btnExpand1;
		private ExpandButton btnExpand2;
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			if(disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.headerLayout = new System.Windows.Forms.TableLayoutPanel();
			this.lb_Note = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.Icon = new System.Windows.Forms.PictureBox();
			this.btnExpand2 = new global::FeatureAdvisor.ExpandButton();
			this.btnExpand1 = new global::FeatureAdvisor.ExpandButton();
			this.headerLayout.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.Icon)).BeginInit();
			this.SuspendLayout();
			// 
			// headerLayout
			// 
			this.headerLayout.AutoSize = true;
			this.headerLayout.ColumnCount = 3;
			this.headerLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.headerLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.headerLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 11F));
			this.headerLayout.Controls.Add(this.lb_Note, 1, 0);
			this.headerLayout.Controls.Add(this.Icon, 0, 0);
			this.headerLayout.Dock = System.Windows.Forms.DockStyle.Top;
			this.headerLayout.Location = new System.Drawing.Point(3, 3);
			this.headerLayout.Name = "headerLayout";
			this.headerLayout.Padding = new System.Windows.Forms.Padding(3);
			this.headerLayout.RowCount = 1;
			this.headerLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.headerLayout.Size = new System.Drawing.Size(173, 35);
			this.headerLayout.TabIndex = 2;
			this.headerLayout.SizeChanged += new System.EventHandler(this.codeView_SizeChanged);
			// 
			// lb_Note
			// 
			this.lb_Note.AllowHtmlString = true;
			this.lb_Note.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.lb_Note.Appearance.TextOptions.VAlignment = DevExpress.ZenmeRix.Controls.Utils.VertAlignment.Center;
			this.lb_Note.Appearance.TextOptions.WordWrap = DevExpress.ZenmeRix.Controls.Utils.WordWrap.NoWrap;
			this.lb_Note.AutoEllipsis = true;
			this.lb_Note.Location = new System.Drawing.Point(37, 10);
			this.lb_Note.Margin = new System.Windows.Forms.Padding(5, 2, 3, 3);
			this.lb_Note.Name = "lb_Note";
			this.lb_Note.Size = new System.Drawing.Size(65, 13);
			this.lb_Note.TabIndex = 6;
			this.lb_Note.Text = "<b>Advice text</b>";
			this.lb_Note.Paint += new System.Windows.Forms.PaintEventHandler(this.lb_Note_Paint);
			// 
			// Icon
			// 
			this.Icon.Image = global::FeatureAdvisor.Properties.Resources.lamp;
			this.Icon.Location = new System.Drawing.Point(3, 3);
			this.Icon.Margin = new System.Windows.Forms.Padding(0);
			this.Icon.Name = "Icon";
			this.Icon.Size = new System.Drawing.Size(29, 29);
			this.Icon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.Icon.TabIndex = 5;
			this.Icon.TabStop = false;
			this.Icon.Paint += new System.Windows.Forms.PaintEventHandler(this.Icon_Paint);
			// 
			// btnExpand2
			// 
			this.btnExpand2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnExpand2.Location = new System.Drawing.Point(160, 49);
			this.btnExpand2.MaximumSize = new System.Drawing.Size(22, 22);
			this.btnExpand2.Name = "btnExpand2";
			this.btnExpand2.ReverseIcon = false;
			this.btnExpand2.Size = new System.Drawing.Size(22, 22);
			this.btnExpand2.TabIndex = 5;
			this.btnExpand2.Visible = false;
			this.btnExpand2.Click += new System.EventHandler(this.btnExpand_Click);
			// 
			// btnExpand1
			// 
			this.btnExpand1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnExpand1.Location = new System.Drawing.Point(160, -3);
			this.btnExpand1.MaximumSize = new System.Drawing.Size(22, 22);
			this.btnExpand1.Name = "btnExpand1";
			this.btnExpand1.ReverseIcon = false;
			this.btnExpand1.Size = new System.Drawing.Size(22, 22);
			this.btnExpand1.TabIndex = 4;
			this.btnExpand1.Visible = false;
			this.btnExpand1.Click += new System.EventHandler(this.btnExpand_Click);
			// 
			// AdviceItemControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.btnExpand2);
			this.Controls.Add(this.btnExpand1);
			this.Controls.Add(this.headerLayout);
			this.Name = "AdviceItemControl";
			this.Padding = new System.Windows.Forms.Padding(3);
			this.Size = new System.Drawing.Size(179, 68);
			this.Resize += new System.EventHandler(this.AdviceItemControl_Resize);
			this.headerLayout.ResumeLayout(false);
			this.headerLayout.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.Icon)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
