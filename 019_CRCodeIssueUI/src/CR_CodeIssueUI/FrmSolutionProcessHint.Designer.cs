namespace CR_CodeIssueUI {
	partial class FrmSolutionProcessHint {
		/// <summary>
		/// Required designer variable.
		/// </summary>

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Label lblCaption;
		private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnIssuesWindow;
		private DevExpress.ZenmeRix.Controls.XtraEditors.ProgressBarControl barProgress;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblDescription;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblMessage;
		private System.Windows.Forms.Panel pnlWideAnalysisInfo;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.lblCaption = new System.Windows.Forms.Label();
			this.btnIssuesWindow = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.barProgress = new DevExpress.ZenmeRix.Controls.XtraEditors.ProgressBarControl();
			this.lblDescription = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.lblMessage = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.pnlWideAnalysisInfo = new System.Windows.Forms.Panel();
			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.barProgress.Properties)).BeginInit();
			this.pnlWideAnalysisInfo.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblCaption
			// 
			this.lblCaption.AutoSize = true;
			this.lblCaption.Font = new System.Drawing.Font("Arial Black", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lblCaption.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(208)))), ((int)(((byte)(153)))), ((int)(((byte)(104)))));
			this.lblCaption.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
			this.lblCaption.Location = new System.Drawing.Point(1, 1);
			this.lblCaption.Margin = new System.Windows.Forms.Padding(0);
			this.lblCaption.Name = "lblCaption";
			this.lblCaption.Size = new System.Drawing.Size(93, 23);
			this.lblCaption.TabIndex = 9;
			this.lblCaption.Text = "Summary";
			// 
			// btnIssuesWindow
			// 
			this.btnIssuesWindow.AllowFocus = false;
			this.btnIssuesWindow.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnIssuesWindow.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(225)))));
			this.btnIssuesWindow.Appearance.Options.UseBackColor = true;
			this.btnIssuesWindow.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
			this.btnIssuesWindow.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
			this.btnIssuesWindow.ImageIndex = 6;
			this.btnIssuesWindow.ImageList = this.Images16x16;
			this.btnIssuesWindow.ImageLocation = DevExpress.ZenmeRix.Controls.XtraEditors.ImageLocation.MiddleCenter;
			this.btnIssuesWindow.Location = new System.Drawing.Point(168, 4);
			this.btnIssuesWindow.LookAndFeel.Style = DevExpress.ZenmeRix.Controls.LookAndFeel.LookAndFeelStyle.UltraFlat;
			this.btnIssuesWindow.Name = "btnIssuesWindow";
			this.btnIssuesWindow.Size = new System.Drawing.Size(16, 16);
			this.btnIssuesWindow.TabIndex = 11;
			this.btnIssuesWindow.TabStop = false;
			this.btnIssuesWindow.ToolTip = "Show Code Issues Window";
			this.btnIssuesWindow.Click += new System.EventHandler(this.btnIssuesWindow_Click);
			// 
			// barProgress
			// 
			this.barProgress.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.barProgress.Location = new System.Drawing.Point(7, 19);
			this.barProgress.Name = "barProgress";
			this.barProgress.Properties.Appearance.BackColor = System.Drawing.SystemColors.Window;
			this.barProgress.Properties.Appearance.ForeColor = System.Drawing.SystemColors.WindowText;
			this.barProgress.Properties.ShowTitle = true;
			this.barProgress.Properties.Step = 1;
			this.barProgress.Size = new System.Drawing.Size(175, 13);
			this.barProgress.TabIndex = 12;
			// 
			// lblDescription
			// 
			this.lblDescription.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.lblDescription.Location = new System.Drawing.Point(9, 3);
			this.lblDescription.Name = "lblDescription";
			this.lblDescription.Size = new System.Drawing.Size(121, 13);
			this.lblDescription.TabIndex = 13;
			this.lblDescription.Text = "Processing solution items:";
			// 
			// lblMessage
			// 
			this.lblMessage.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.lblMessage.Location = new System.Drawing.Point(12, 25);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new System.Drawing.Size(121, 13);
			this.lblMessage.TabIndex = 14;
			this.lblMessage.Text = "Processing solution items:";
			// 
			// pnlWideAnalysisInfo
			// 
			this.pnlWideAnalysisInfo.Controls.Add(this.lblDescription);
			this.pnlWideAnalysisInfo.Controls.Add(this.barProgress);
			this.pnlWideAnalysisInfo.Location = new System.Drawing.Point(2, 42);
			this.pnlWideAnalysisInfo.Name = "pnlWideAnalysisInfo";
			this.pnlWideAnalysisInfo.Size = new System.Drawing.Size(186, 38);
			this.pnlWideAnalysisInfo.TabIndex = 15;
			// 
			// FrmSolutionProcessHint
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(205)))), ((int)(((byte)(205)))), ((int)(((byte)(175)))));
			this.ClientSize = new System.Drawing.Size(190, 82);
			this.Controls.Add(this.pnlWideAnalysisInfo);
			this.Controls.Add(this.lblMessage);
			this.Controls.Add(this.btnIssuesWindow);
			this.Controls.Add(this.lblCaption);
			this.HasBorder = true;
			this.Name = "FrmSolutionProcessHint";
			this.Text = "SolutionProcessHint";
			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.barProgress.Properties)).EndInit();
			this.pnlWideAnalysisInfo.ResumeLayout(false);
			this.pnlWideAnalysisInfo.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
