namespace DX_About
{
    partial class FrmSettingsCopyMove
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
            this.btnCopy = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.btnMove = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.btnLeave = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.pbMigrateProgress = new DevExpress.ZenmeRix.Controls.XtraEditors.ProgressBarControl();
            ((System.ComponentModel.ISupportInitialize)(this.pbMigrateProgress.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(486, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "The settings storage folder path is changed. Would you like to migrate your setti" +
                "ngs to the new folder?";
            // 
            // btnCopy
            // 
            this.btnCopy.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnCopy.Location = new System.Drawing.Point(239, 71);
            this.btnCopy.Name = "btnCopy";
            this.btnCopy.Size = new System.Drawing.Size(89, 24);
            this.btnCopy.TabIndex = 1;
            this.btnCopy.Text = "Copy";
            this.btnCopy.Click += new System.EventHandler(this.btnCopy_Click);
            // 
            // btnMove
            // 
            this.btnMove.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnMove.Location = new System.Drawing.Point(334, 71);
            this.btnMove.Name = "btnMove";
            this.btnMove.Size = new System.Drawing.Size(89, 24);
            this.btnMove.TabIndex = 2;
            this.btnMove.Text = "Move";
            this.btnMove.Click += new System.EventHandler(this.btnMove_Click);
            // 
            // btnLeave
            // 
            this.btnLeave.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnLeave.Location = new System.Drawing.Point(429, 71);
            this.btnLeave.Name = "btnLeave";
            this.btnLeave.Size = new System.Drawing.Size(89, 24);
            this.btnLeave.TabIndex = 3;
            this.btnLeave.Text = "Leave";
            this.btnLeave.Click += new System.EventHandler(this.btnLeave_Click);
            // 
            // pbMigrateProgress
            // 
            this.pbMigrateProgress.Location = new System.Drawing.Point(15, 37);
            this.pbMigrateProgress.Name = "pbMigrateProgress";
            this.pbMigrateProgress.Properties.PercentView = false;
            this.pbMigrateProgress.Properties.Step = 1;
            this.pbMigrateProgress.Size = new System.Drawing.Size(505, 19);
            this.pbMigrateProgress.TabIndex = 4;
            this.pbMigrateProgress.TabStop = false;
            this.pbMigrateProgress.Visible = false;
            // 
            // FrmSettingsCopyMove
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(530, 107);
            this.Controls.Add(this.pbMigrateProgress);
            this.Controls.Add(this.btnLeave);
            this.Controls.Add(this.btnMove);
            this.Controls.Add(this.btnCopy);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmSettingsCopyMove";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Settings";
            ((System.ComponentModel.ISupportInitialize)(this.pbMigrateProgress.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnCopy;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnMove;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnLeave;
        private DevExpress.ZenmeRix.Controls.XtraEditors.ProgressBarControl pbMigrateProgress;
    }
}
