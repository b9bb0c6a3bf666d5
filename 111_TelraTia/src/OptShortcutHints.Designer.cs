namespace TelraTia
{
    partial class OptShortcutHints
    {
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkEnabled;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckedListBoxControl lstShortcutHints;
        private System.Windows.Forms.Label lblInstructions;
        private DevExpress.ZenmeRix.Controls.XtraEditors.GroupControl grpAnimationSettings;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbnAnimationFast;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbnAnimationSmooth;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbnAnimationNone;
        private System.ComponentModel.Container components = null;

        private void InitializeComponent()
        {
            this.chkEnabled = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.lstShortcutHints = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckedListBoxControl();
            this.lblInstructions = new System.Windows.Forms.Label();
            this.grpAnimationSettings = new DevExpress.ZenmeRix.Controls.XtraEditors.GroupControl();
            this.rbnAnimationFast = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.rbnAnimationSmooth = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.rbnAnimationNone = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnabled.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lstShortcutHints)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpAnimationSettings)).BeginInit();
            this.grpAnimationSettings.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.rbnAnimationFast.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbnAnimationSmooth.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbnAnimationNone.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // chkEnabled
            // 
            this.chkEnabled.Location = new System.Drawing.Point(3, 3);
            this.chkEnabled.Margin = new System.Windows.Forms.Padding(2);
            this.chkEnabled.Name = "chkEnabled";
            this.chkEnabled.Properties.Caption = "Enabled";
            this.chkEnabled.Size = new System.Drawing.Size(136, 18);
            this.chkEnabled.TabIndex = 0;
            this.chkEnabled.CheckedChanged += new System.EventHandler(this.chkEnabled_CheckedChanged);
            // 
            // lstShortcutHints
            // 
            this.lstShortcutHints.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.lstShortcutHints.Location = new System.Drawing.Point(15, 160);
            this.lstShortcutHints.Margin = new System.Windows.Forms.Padding(2);
            this.lstShortcutHints.Name = "lstShortcutHints";
            this.lstShortcutHints.Size = new System.Drawing.Size(200, 434);
            this.lstShortcutHints.TabIndex = 2;
            // 
            // lblInstructions
            // 
            this.lblInstructions.Location = new System.Drawing.Point(12, 122);
            this.lblInstructions.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblInstructions.Name = "lblInstructions";
            this.lblInstructions.Size = new System.Drawing.Size(402, 36);
            this.lblInstructions.TabIndex = 1;
            this.lblInstructions.Text = "The following shortcut hints are suppressed. To restore the appearance of a shortcut hint, clear the associated checkbox.";
            // 
            // grpAnimationSettings
            // 
            this.grpAnimationSettings.Controls.Add(this.rbnAnimationFast);
            this.grpAnimationSettings.Controls.Add(this.rbnAnimationSmooth);
            this.grpAnimationSettings.Controls.Add(this.rbnAnimationNone);
            this.grpAnimationSettings.Location = new System.Drawing.Point(15, 26);
            this.grpAnimationSettings.Name = "grpAnimationSettings";
            this.grpAnimationSettings.Size = new System.Drawing.Size(294, 93);
            this.grpAnimationSettings.TabIndex = 3;
            this.grpAnimationSettings.Text = "Animation";
            // 
            // rbnAnimationFast
            // 
            this.rbnAnimationFast.Location = new System.Drawing.Point(7, 70);
            this.rbnAnimationFast.Name = "rbnAnimationFast";
            this.rbnAnimationFast.Properties.Caption = "Fast";
            this.rbnAnimationFast.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
            this.rbnAnimationFast.Properties.RadioGroupIndex = 0;
            this.rbnAnimationFast.Size = new System.Drawing.Size(280, 18);
            this.rbnAnimationFast.TabIndex = 4;
            this.rbnAnimationFast.TabStop = false;
            // 
            // rbnAnimationSmooth
            // 
            this.rbnAnimationSmooth.Location = new System.Drawing.Point(7, 46);
            this.rbnAnimationSmooth.Name = "rbnAnimationSmooth";
            this.rbnAnimationSmooth.Properties.Caption = "Smooth";
            this.rbnAnimationSmooth.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
            this.rbnAnimationSmooth.Properties.RadioGroupIndex = 0;
            this.rbnAnimationSmooth.Size = new System.Drawing.Size(280, 18);
            this.rbnAnimationSmooth.TabIndex = 3;
            this.rbnAnimationSmooth.TabStop = false;
            // 
            // rbnAnimationNone
            // 
            this.rbnAnimationNone.Location = new System.Drawing.Point(7, 22);
            this.rbnAnimationNone.Name = "rbnAnimationNone";
            this.rbnAnimationNone.Properties.Caption = "None";
            this.rbnAnimationNone.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
            this.rbnAnimationNone.Properties.RadioGroupIndex = 0;
            this.rbnAnimationNone.Size = new System.Drawing.Size(280, 18);
            this.rbnAnimationNone.TabIndex = 2;
            this.rbnAnimationNone.TabStop = false;
            // 
            // OptShortcutHints
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.grpAnimationSettings);
            this.Controls.Add(this.lblInstructions);
            this.Controls.Add(this.lstShortcutHints);
            this.Controls.Add(this.chkEnabled);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "OptShortcutHints";
            this.Size = new System.Drawing.Size(530, 628);
            this.Title = "Shortcut Hints";
            this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptShortcutHints_CommitChanges);
            this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptShortcutHints_PreparePage);
            this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptShortcutHints_RestoreDefaults);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnabled.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lstShortcutHints)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpAnimationSettings)).EndInit();
            this.grpAnimationSettings.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.rbnAnimationFast.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbnAnimationSmooth.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbnAnimationNone.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
