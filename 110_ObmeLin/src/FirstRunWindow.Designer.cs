namespace ObmeLin
{
  partial class FirstRunWindow
  {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FirstRunWindow));
      this.lblCopyrightTwo = new System.Windows.Forms.Label();
      this.lblCopyrightOne = new System.Windows.Forms.Label();
      this.pctZenmeRixImage = new System.Windows.Forms.PictureBox();
      this.btnRight = new System.Windows.Forms.Button();
      this.fbDialog = new System.Windows.Forms.FolderBrowserDialog();
      this.pnlFeatureSettings = new System.Windows.Forms.Panel();
      this.groupBoxModes = new System.Windows.Forms.GroupBox();
      this.label5 = new System.Windows.Forms.Label();
      this.chkEditLoadManually = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.rbLearningMode = new System.Windows.Forms.RadioButton();
      this.label4 = new System.Windows.Forms.Label();
      this.rbExpertMode = new System.Windows.Forms.RadioButton();
      this.label3 = new System.Windows.Forms.Label();
      this.lblProductVersion = new System.Windows.Forms.Label();
      this.lnkLblUpDate = new System.Windows.Forms.LinkLabel();
      ((System.ComponentModel.ISupportInitialize)(this.pctZenmeRixImage)).BeginInit();
      this.pnlFeatureSettings.SuspendLayout();
      this.groupBoxModes.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.chkEditLoadManually.Properties)).BeginInit();
      this.SuspendLayout();
      // 
      // lblCopyrightTwo
      // 
      this.lblCopyrightTwo.AutoSize = true;
      this.lblCopyrightTwo.BackColor = System.Drawing.Color.Transparent;
      this.lblCopyrightTwo.ForeColor = System.Drawing.SystemColors.ControlText;
      this.lblCopyrightTwo.Location = new System.Drawing.Point(14, 447);
      this.lblCopyrightTwo.Name = "lblCopyrightTwo";
      this.lblCopyrightTwo.Size = new System.Drawing.Size(93, 13);
      this.lblCopyrightTwo.TabIndex = 9;
      this.lblCopyrightTwo.Text = "All rights reserved.";
      // 
      // lblCopyrightOne
      // 
      this.lblCopyrightOne.AutoSize = true;
      this.lblCopyrightOne.BackColor = System.Drawing.Color.Transparent;
      this.lblCopyrightOne.ForeColor = System.Drawing.SystemColors.ControlText;
      this.lblCopyrightOne.Location = new System.Drawing.Point(14, 425);
      this.lblCopyrightOne.Name = "lblCopyrightOne";
      this.lblCopyrightOne.Size = new System.Drawing.Size(230, 13);
      this.lblCopyrightOne.TabIndex = 10;
      this.lblCopyrightOne.Text = "Copyright © 2003-2008 Example Tools, Inc";
      // 
      // pctZenmeRixImage
      // 
      this.pctZenmeRixImage.Dock = System.Windows.Forms.DockStyle.Top;
      this.pctZenmeRixImage.Image = ((System.Drawing.Image)(resources.GetObject("pctZenmeRixImage.Image")));
      this.pctZenmeRixImage.Location = new System.Drawing.Point(0, 0);
      this.pctZenmeRixImage.Name = "pctZenmeRixImage";
      this.pctZenmeRixImage.Size = new System.Drawing.Size(537, 199);
      this.pctZenmeRixImage.TabIndex = 12;
      this.pctZenmeRixImage.TabStop = false;
      // 
      // btnRight
      // 
      this.btnRight.Location = new System.Drawing.Point(428, 440);
      this.btnRight.Name = "btnRight";
      this.btnRight.Size = new System.Drawing.Size(92, 27);
      this.btnRight.TabIndex = 0;
      this.btnRight.Text = "OK";
      this.btnRight.Click += new System.EventHandler(this.btnRight_Click);
      // 
      // pnlFeatureSettings
      // 
      this.pnlFeatureSettings.Controls.Add(this.groupBoxModes);
      this.pnlFeatureSettings.Location = new System.Drawing.Point(0, 201);
      this.pnlFeatureSettings.Name = "pnlFeatureSettings";
      this.pnlFeatureSettings.Size = new System.Drawing.Size(537, 221);
      this.pnlFeatureSettings.TabIndex = 29;
      // 
      // groupBoxModes
      // 
      this.groupBoxModes.Controls.Add(this.label5);
      this.groupBoxModes.Controls.Add(this.chkEditLoadManually);
      this.groupBoxModes.Controls.Add(this.rbLearningMode);
      this.groupBoxModes.Controls.Add(this.label4);
      this.groupBoxModes.Controls.Add(this.rbExpertMode);
      this.groupBoxModes.Controls.Add(this.label3);
      this.groupBoxModes.Location = new System.Drawing.Point(17, 17);
      this.groupBoxModes.Name = "groupBoxModes";
      this.groupBoxModes.Size = new System.Drawing.Size(503, 187);
      this.groupBoxModes.TabIndex = 17;
      this.groupBoxModes.TabStop = false;
      this.groupBoxModes.Text = "Please choose your experience level:";
      // 
      // label5
      // 
      this.label5.BackColor = System.Drawing.Color.Transparent;
      this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.label5.ForeColor = System.Drawing.SystemColors.ControlText;
      this.label5.Location = new System.Drawing.Point(20, 152);
      this.label5.Name = "label5";
      this.label5.Padding = new System.Windows.Forms.Padding(0, 2, 0, 0);
      this.label5.Size = new System.Drawing.Size(480, 33);
      this.label5.TabIndex = 17;
      this.label5.Text = "Load DevExpress tools manually from the main menu. This behavior may be changed later from the DevExpress options dialog.";
      // 
      // chkEditLoadManually
      // 
      this.chkEditLoadManually.Location = new System.Drawing.Point(5, 134);
      this.chkEditLoadManually.Name = "chkEditLoadManually";
      this.chkEditLoadManually.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
      this.chkEditLoadManually.Properties.Appearance.Options.UseFont = true;
      this.chkEditLoadManually.Properties.Caption = "Load manually";
      this.chkEditLoadManually.Size = new System.Drawing.Size(134, 18);
      this.chkEditLoadManually.TabIndex = 2;
      // 
      // rbLearningMode
      // 
      this.rbLearningMode.AutoSize = true;
      this.rbLearningMode.Checked = true;
      this.rbLearningMode.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.rbLearningMode.Location = new System.Drawing.Point(5, 19);
      this.rbLearningMode.Name = "rbLearningMode";
      this.rbLearningMode.Size = new System.Drawing.Size(115, 17);
      this.rbLearningMode.TabIndex = 0;
      this.rbLearningMode.TabStop = true;
      this.rbLearningMode.Text = "I am a new user";
      this.rbLearningMode.UseVisualStyleBackColor = true;
      // 
      // label4
      // 
      this.label4.BackColor = System.Drawing.Color.Transparent;
      this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.label4.ForeColor = System.Drawing.SystemColors.ControlText;
      this.label4.Location = new System.Drawing.Point(22, 87);
      this.label4.Name = "label4";
      this.label4.Padding = new System.Windows.Forms.Padding(0, 2, 0, 0);
      this.label4.Size = new System.Drawing.Size(472, 44);
      this.label4.TabIndex = 15;
      this.label4.Text = resources.GetString("label4.Text");
      // 
      // rbExpertMode
      // 
      this.rbExpertMode.AutoSize = true;
      this.rbExpertMode.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.rbExpertMode.Location = new System.Drawing.Point(5, 70);
      this.rbExpertMode.Name = "rbExpertMode";
      this.rbExpertMode.Size = new System.Drawing.Size(134, 17);
      this.rbExpertMode.TabIndex = 1;
      this.rbExpertMode.Text = "I am an expert user";
      this.rbExpertMode.UseVisualStyleBackColor = true;
      // 
      // label3
      // 
      this.label3.BackColor = System.Drawing.Color.Transparent;
      this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.label3.ForeColor = System.Drawing.SystemColors.ControlText;
      this.label3.Location = new System.Drawing.Point(22, 36);
      this.label3.Name = "label3";
      this.label3.Padding = new System.Windows.Forms.Padding(0, 2, 0, 0);
      this.label3.Size = new System.Drawing.Size(472, 34);
      this.label3.TabIndex = 14;
      this.label3.Text = "Show confirmation window when ZenmeRix features are performed. Notify about each ZenmeRix feature execution and about conflicts between ZenmeRix and IDE command shortcuts.";
      // 
      // lblProductVersion
      // 
      this.lblProductVersion.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.lblProductVersion.AutoSize = true;
      this.lblProductVersion.BackColor = System.Drawing.Color.FromArgb(21, 24, 52);
      this.lblProductVersion.ForeColor = System.Drawing.Color.White;
      this.lblProductVersion.Location = new System.Drawing.Point(470, 8);
      this.lblProductVersion.Name = "lblProductVersion";
      this.lblProductVersion.Size = new System.Drawing.Size(60, 13);
      this.lblProductVersion.TabIndex = 34;
      this.lblProductVersion.Text = "Version 1.0";
      // 
      // lnkLblUpDate
      // 
      this.lnkLblUpDate.ActiveLinkColor = System.Drawing.Color.FromArgb(128, 203, 202);
      this.lnkLblUpDate.AutoSize = true;
      this.lnkLblUpDate.BackColor = System.Drawing.Color.FromArgb(21, 24, 52);
      this.lnkLblUpDate.LinkColor = System.Drawing.Color.FromArgb(128, 203, 202);
      this.lnkLblUpDate.Location = new System.Drawing.Point(438, 24);
      this.lnkLblUpDate.Name = "lnkLblUpDate";
      this.lnkLblUpDate.Size = new System.Drawing.Size(96, 13);
      this.lnkLblUpDate.TabIndex = 36;
      this.lnkLblUpDate.TabStop = true;
      this.lnkLblUpDate.Text = "Check for Updates";
      this.lnkLblUpDate.VisitedLinkColor = System.Drawing.Color.FromArgb(128, 203, 202);
      this.lnkLblUpDate.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkLblUpDate_LinkClicked);
      // 
      // FirstRunWindow
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(537, 481);
      this.ControlBox = false;
      this.Controls.Add(this.lnkLblUpDate);
      this.Controls.Add(this.lblProductVersion);
      this.Controls.Add(this.btnRight);
      this.Controls.Add(this.lblCopyrightOne);
      this.Controls.Add(this.lblCopyrightTwo);
      this.Controls.Add(this.pctZenmeRixImage);
      this.Controls.Add(this.pnlFeatureSettings);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MaximumSize = new System.Drawing.Size(543, 507);
      this.MinimizeBox = false;
      this.MinimumSize = new System.Drawing.Size(543, 507);
      this.Name = "FirstRunWindow";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Welcome";
      this.Shown += new System.EventHandler(this.FirstRunWindow_Shown);
      ((System.ComponentModel.ISupportInitialize)(this.pctZenmeRixImage)).EndInit();
      this.pnlFeatureSettings.ResumeLayout(false);
      this.groupBoxModes.ResumeLayout(false);
      this.groupBoxModes.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.chkEditLoadManually.Properties)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion

    private System.Windows.Forms.Label lblCopyrightTwo;
    private System.Windows.Forms.Label lblCopyrightOne;
    private System.Windows.Forms.PictureBox pctZenmeRixImage;
    private System.Windows.Forms.Button btnRight;
    private System.Windows.Forms.FolderBrowserDialog fbDialog;
    private System.Windows.Forms.Panel pnlFeatureSettings;
    private System.Windows.Forms.GroupBox groupBoxModes;
    private System.Windows.Forms.RadioButton rbLearningMode;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.RadioButton rbExpertMode;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.Label label5;
    private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkEditLoadManually;
    private System.Windows.Forms.Label lblProductVersion;
    private System.Windows.Forms.LinkLabel lnkLblUpDate;
  }
}
