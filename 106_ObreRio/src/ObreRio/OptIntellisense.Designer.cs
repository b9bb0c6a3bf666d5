namespace ObreRio
{
    partial class OptIntellisense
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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptIntellisense));
            this.chkAddMethodCallParentheses = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkActivateDXTabForVS2010 = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.lblActivateDxTabInXAML = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.chkActivateDXTabForVS2012 = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkActivateDXTabForVS2013andLater = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.labelControl1 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.lbSuppressExpansion = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.labelControl3 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.rgSuppressExpansion = new DevExpress.ZenmeRix.Controls.XtraEditors.RadioGroup();
            this.rgIntellisense = new DevExpress.ZenmeRix.Controls.XtraEditors.RadioGroup();
            this.labelControl4 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.chkIntellisenseFeaturesEnabled = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkAddMethodCallParentheses.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkActivateDXTabForVS2010.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkActivateDXTabForVS2012.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkActivateDXTabForVS2013andLater.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rgSuppressExpansion.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rgIntellisense.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkIntellisenseFeaturesEnabled.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // chkAddMethodCallParentheses
            // 
            this.chkAddMethodCallParentheses.Location = new System.Drawing.Point(17, 17);
            this.chkAddMethodCallParentheses.Name = "chkAddMethodCallParentheses";
            this.chkAddMethodCallParentheses.Properties.Appearance.Options.UseTextOptions = true;
            this.chkAddMethodCallParentheses.Properties.Appearance.TextOptions.WordWrap = DevExpress.ZenmeRix.Controls.Utils.WordWrap.Wrap;
            this.chkAddMethodCallParentheses.Properties.Caption = "Add parentheses if a method from IntelliSense is selected";
            this.chkAddMethodCallParentheses.Size = new System.Drawing.Size(510, 18);
            this.chkAddMethodCallParentheses.TabIndex = 1;
            // 
            // chkActivateDXTabForVS2010
            // 
            this.chkActivateDXTabForVS2010.Location = new System.Drawing.Point(32, 317);
            this.chkActivateDXTabForVS2010.Name = "chkActivateDXTabForVS2010";
            this.chkActivateDXTabForVS2010.Properties.Appearance.Options.UseTextOptions = true;
            this.chkActivateDXTabForVS2010.Properties.Appearance.TextOptions.WordWrap = DevExpress.ZenmeRix.Controls.Utils.WordWrap.Wrap;
            this.chkActivateDXTabForVS2010.Properties.Caption = "VS 2010";
            this.chkActivateDXTabForVS2010.Size = new System.Drawing.Size(75, 18);
            this.chkActivateDXTabForVS2010.TabIndex = 2;
            // 
            // lblActivateDxTabInXAML
            // 
            this.lblActivateDxTabInXAML.Location = new System.Drawing.Point(19, 298);
            this.lblActivateDxTabInXAML.Name = "lblActivateDxTabInXAML";
            this.lblActivateDxTabInXAML.Size = new System.Drawing.Size(323, 13);
            this.lblActivateDxTabInXAML.TabIndex = 13;
            this.lblActivateDxTabInXAML.Text = "Always activate 'DevExpress' Tab in XAML for specific IDE versions:";
            // 
            // chkActivateDXTabForVS2012
            // 
            this.chkActivateDXTabForVS2012.Location = new System.Drawing.Point(137, 317);
            this.chkActivateDXTabForVS2012.Name = "chkActivateDXTabForVS2012";
            this.chkActivateDXTabForVS2012.Properties.Appearance.Options.UseTextOptions = true;
            this.chkActivateDXTabForVS2012.Properties.Appearance.TextOptions.WordWrap = DevExpress.ZenmeRix.Controls.Utils.WordWrap.Wrap;
            this.chkActivateDXTabForVS2012.Properties.Caption = "VS 2012";
            this.chkActivateDXTabForVS2012.Size = new System.Drawing.Size(75, 18);
            this.chkActivateDXTabForVS2012.TabIndex = 14;
            // 
            // chkActivateDXTabForVS2013andLater
            // 
            this.chkActivateDXTabForVS2013andLater.Location = new System.Drawing.Point(241, 317);
            this.chkActivateDXTabForVS2013andLater.Name = "chkActivateDXTabForVS2013andLater";
            this.chkActivateDXTabForVS2013andLater.Properties.Appearance.Options.UseTextOptions = true;
            this.chkActivateDXTabForVS2013andLater.Properties.Appearance.TextOptions.WordWrap = DevExpress.ZenmeRix.Controls.Utils.WordWrap.Wrap;
            this.chkActivateDXTabForVS2013andLater.Properties.Caption = "VS 2013 and later";
            this.chkActivateDXTabForVS2013andLater.Size = new System.Drawing.Size(126, 18);
            this.chkActivateDXTabForVS2013andLater.TabIndex = 15;
            // 
            // labelControl1
            // 
            this.labelControl1.Location = new System.Drawing.Point(19, 56);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(184, 13);
            this.labelControl1.TabIndex = 17;
            this.labelControl1.Text = "IntelliSense and CodeRush Templates:";
            // 
            // lbSuppressExpansion
            // 
            this.lbSuppressExpansion.AllowHtmlString = true;
            this.lbSuppressExpansion.Location = new System.Drawing.Point(34, 75);
            this.lbSuppressExpansion.Name = "lbSuppressExpansion";
            this.lbSuppressExpansion.Size = new System.Drawing.Size(595, 13);
            this.lbSuppressExpansion.TabIndex = 18;
            this.lbSuppressExpansion.Text = STR_lblSuppressExpansionText;
            // 
            // labelControl3
            // 
            this.labelControl3.AllowHtmlString = true;
            this.labelControl3.Appearance.TextOptions.WordWrap = DevExpress.ZenmeRix.Controls.Utils.WordWrap.Wrap;
            this.labelControl3.AutoSizeMode = DevExpress.ZenmeRix.Controls.XtraEditors.LabelAutoSizeMode.None;
            this.labelControl3.Location = new System.Drawing.Point(34, 167);
            this.labelControl3.Name = "labelControl3";
            this.labelControl3.Size = new System.Drawing.Size(595, 30);
            this.labelControl3.TabIndex = 19;
            this.labelControl3.Text = resources.GetString("labelControl3.Text");
            // 
            // rgSuppressExpansion
            // 
            this.rgSuppressExpansion.Location = new System.Drawing.Point(51, 89);
            this.rgSuppressExpansion.Name = "rgSuppressExpansion";
            this.rgSuppressExpansion.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.rgSuppressExpansion.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.rgSuppressExpansion.Properties.Appearance.Options.UseBackColor = true;
            this.rgSuppressExpansion.Properties.Appearance.Options.UseFont = true;
            this.rgSuppressExpansion.Properties.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
            this.rgSuppressExpansion.Properties.Items.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem(null, "Always expand templates"),
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem(null, "Always expand IntelliSense")});
            this.rgSuppressExpansion.Size = new System.Drawing.Size(254, 52);
            this.rgSuppressExpansion.TabIndex = 20;
            // 
            // rgIntellisense
            // 
            this.rgIntellisense.Location = new System.Drawing.Point(51, 196);
            this.rgIntellisense.Name = "rgIntellisense";
            this.rgIntellisense.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.rgIntellisense.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.rgIntellisense.Properties.Appearance.Options.UseBackColor = true;
            this.rgIntellisense.Properties.Appearance.Options.UseFont = true;
            this.rgIntellisense.Properties.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
            this.rgIntellisense.Properties.Items.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem(null, "Send the trigger characters typed to the editor."),
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem(null, " Always expand IntelliSense (may prevent access to some CodeRush templates)")});
            this.rgIntellisense.Size = new System.Drawing.Size(543, 52);
            this.rgIntellisense.TabIndex = 21;
            // 
            // labelControl4
            // 
            this.labelControl4.AllowHtmlString = true;
            this.labelControl4.Location = new System.Drawing.Point(71, 135);
            this.labelControl4.Name = "labelControl4";
            this.labelControl4.Size = new System.Drawing.Size(398, 13);
            this.labelControl4.TabIndex = 22;
            this.labelControl4.Text = "(you can press <b>Escape</b> to close IntelliSense when you need to expand a template)";
            // 
            // chkIntellisenseFeaturesEnabled
            // 
            this.chkIntellisenseFeaturesEnabled.Location = new System.Drawing.Point(17, 274);
            this.chkIntellisenseFeaturesEnabled.Name = "chkIntellisenseFeaturesEnabled";
            this.chkIntellisenseFeaturesEnabled.Properties.Appearance.Options.UseTextOptions = true;
            this.chkIntellisenseFeaturesEnabled.Properties.Appearance.TextOptions.WordWrap = DevExpress.ZenmeRix.Controls.Utils.WordWrap.Wrap;
            this.chkIntellisenseFeaturesEnabled.Properties.Caption = "Enable IntelliSense features";
            this.chkIntellisenseFeaturesEnabled.Size = new System.Drawing.Size(510, 18);
            this.chkIntellisenseFeaturesEnabled.TabIndex = 23;
            this.chkIntellisenseFeaturesEnabled.CheckedChanged += new System.EventHandler(this.chkIntellisenseFeaturesEnabled_CheckedChanged);
            // 
            // OptIntellisense
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.chkIntellisenseFeaturesEnabled);
            this.Controls.Add(this.labelControl4);
            this.Controls.Add(this.rgIntellisense);
            this.Controls.Add(this.rgSuppressExpansion);
            this.Controls.Add(this.labelControl3);
            this.Controls.Add(this.lbSuppressExpansion);
            this.Controls.Add(this.labelControl1);
            this.Controls.Add(this.chkActivateDXTabForVS2013andLater);
            this.Controls.Add(this.chkActivateDXTabForVS2012);
            this.Controls.Add(this.lblActivateDxTabInXAML);
            this.Controls.Add(this.chkActivateDXTabForVS2010);
            this.Controls.Add(this.chkAddMethodCallParentheses);
            this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.Name = "OptIntellisense";
            this.Size = new System.Drawing.Size(679, 480);
            this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptIntellisense_CommitChanges);
            this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptIntellisense_PreparePage);
            this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptIntellisense_RestoreDefaults);
            this.Load += new System.EventHandler(this.OptIntellisense_Load);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkAddMethodCallParentheses.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkActivateDXTabForVS2010.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkActivateDXTabForVS2012.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkActivateDXTabForVS2013andLater.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rgSuppressExpansion.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rgIntellisense.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkIntellisenseFeaturesEnabled.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkAddMethodCallParentheses;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkActivateDXTabForVS2010;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblActivateDxTabInXAML;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkActivateDXTabForVS2012;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkActivateDXTabForVS2013andLater;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl labelControl1;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lbSuppressExpansion;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl labelControl3;
        private DevExpress.ZenmeRix.Controls.XtraEditors.RadioGroup rgSuppressExpansion;
        private DevExpress.ZenmeRix.Controls.XtraEditors.RadioGroup rgIntellisense;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl labelControl4;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkIntellisenseFeaturesEnabled;
    }
}
