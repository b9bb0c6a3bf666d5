/*
 * Defines a hint panel with a heading, an icon, a message that a duplicate-code scan is running in
 * the background, and an Options link. Its whole layout is built by InitializeComponent, and the
 * link's click handler is the only behaviour it adds.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using Label = System.Windows.Forms.Label;

namespace CR_DuplicateCodeUI
{
	public class DuplicateCodeSearchingPreviewDialog : MessageHintBase
	{
		public DuplicateCodeSearchingPreviewDialog()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Closes the hint before opening the OptDuplicateCode options page; when CodeRush.Options
		/// is null the click does nothing.
		/// </summary>
		private void linkLabel1_LinkClicked_1(object sender, LinkLabelLinkClickedEventArgs e)
		{
			if (CodeRush.Options != null)
			{
				CodeRush.Hints.CloseEditorHint();
				CodeRush.Options.Show(typeof(OptDuplicateCode));
			}
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.flowLayoutPanel2 = new System.Windows.Forms.FlowLayoutPanel();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.labelControl1 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
			this.linkLabel1 = new System.Windows.Forms.LinkLabel();
			this.flowLayoutPanel2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.flowLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.label1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(149)))), ((int)(((byte)(33)))), ((int)(((byte)(106)))));
			this.label1.Location = new System.Drawing.Point(39, 5);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(249, 26);
			this.label1.TabIndex = 0;
			this.label1.Text = "Searching for Duplicates";
			// 
			// flowLayoutPanel2
			// 
			this.flowLayoutPanel2.AutoSize = true;
			this.flowLayoutPanel2.Controls.Add(this.pictureBox1);
			this.flowLayoutPanel2.Controls.Add(this.label1);
			this.flowLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Top;
			this.flowLayoutPanel2.Location = new System.Drawing.Point(5, 5);
			this.flowLayoutPanel2.Name = "flowLayoutPanel2";
			this.flowLayoutPanel2.Size = new System.Drawing.Size(290, 36);
			this.flowLayoutPanel2.TabIndex = 2;
			this.flowLayoutPanel2.WrapContents = false;
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = global::CR_DuplicateCodeUI.Resource.SearchingActive48x48;
			this.pictureBox1.Location = new System.Drawing.Point(3, 3);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(30, 30);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox1.TabIndex = 1;
			this.pictureBox1.TabStop = false;
			// 
			// labelControl1
			// 
			this.labelControl1.Appearance.Font = new System.Drawing.Font("Tahoma", 9.5F);
			this.labelControl1.Appearance.Options.UseFont = true;
			this.labelControl1.AutoSizeMode = DevExpress.ZenmeRix.Controls.XtraEditors.LabelAutoSizeMode.Vertical;
			this.labelControl1.Dock = System.Windows.Forms.DockStyle.Top;
			this.labelControl1.Location = new System.Drawing.Point(5, 41);
			this.labelControl1.Name = "labelControl1";
			this.labelControl1.Size = new System.Drawing.Size(290, 32);
			this.labelControl1.TabIndex = 7;
			this.labelControl1.Text = "CodeRush is scanning your solution for duplicate\r\ncode in a background thread.";
			// 
			// flowLayoutPanel1
			// 
			this.flowLayoutPanel1.AutoSize = true;
			this.flowLayoutPanel1.Controls.Add(this.linkLabel1);
			this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.flowLayoutPanel1.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
			this.flowLayoutPanel1.Location = new System.Drawing.Point(5, 73);
			this.flowLayoutPanel1.Name = "flowLayoutPanel1";
			this.flowLayoutPanel1.Padding = new System.Windows.Forms.Padding(1);
			this.flowLayoutPanel1.Size = new System.Drawing.Size(290, 19);
			this.flowLayoutPanel1.TabIndex = 8;
			// 
			// linkLabel1
			// 
			this.linkLabel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.linkLabel1.AutoSize = true;
			this.linkLabel1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
			this.linkLabel1.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(129)))), ((int)(((byte)(145)))), ((int)(((byte)(232)))));
			this.linkLabel1.Location = new System.Drawing.Point(228, 1);
			this.linkLabel1.Name = "linkLabel1";
			this.linkLabel1.Size = new System.Drawing.Size(57, 17);
			this.linkLabel1.TabIndex = 3;
			this.linkLabel1.TabStop = true;
			this.linkLabel1.Text = "Options";
			this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked_1);
			// 
			// DuplicateCodeSearchingPreviewDialog
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.AutoSize = true;
			this.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(236)))), ((int)(((byte)(199)))));
			this.ClientSize = new System.Drawing.Size(300, 97);
			this.Controls.Add(this.flowLayoutPanel1);
			this.Controls.Add(this.labelControl1);
			this.Controls.Add(this.flowLayoutPanel2);
			this.Name = "DuplicateCodeSearchingPreviewDialog";
			this.Padding = new System.Windows.Forms.Padding(5);
			this.flowLayoutPanel2.ResumeLayout(false);
			this.flowLayoutPanel2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.flowLayoutPanel1.ResumeLayout(false);
			this.flowLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.ComponentModel.IContainer components;
		private Label label1;
		private PictureBox pictureBox1;
		private FlowLayoutPanel flowLayoutPanel2;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl labelControl1;
		private FlowLayoutPanel flowLayoutPanel1;
		private LinkLabel linkLabel1;

	}
}
