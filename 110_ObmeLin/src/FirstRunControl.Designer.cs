namespace ObmeLin
{
    partial class FirstRunControl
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ObmeLin.FirstRunControl));
            this.chkNewUser = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkExpert = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.labelControl1 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.labelControl2 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.chkLoadManually = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.labelControl3 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.chkNewUser.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkExpert.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkLoadManually.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // chkNewUser
            // 
            this.chkNewUser.EditValue = true;
            this.chkNewUser.Location = new System.Drawing.Point(0, 0);
            this.chkNewUser.Margin = new System.Windows.Forms.Padding(0);
            this.chkNewUser.Name = "chkNewUser";
            this.chkNewUser.Properties.AllowFocused = false;
            this.chkNewUser.Properties.Appearance.Font = new System.Drawing.Font("Segoe UI", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.chkNewUser.Properties.Appearance.Options.UseFont = true;
            this.chkNewUser.Properties.AutoWidth = true;
            this.chkNewUser.Properties.Caption = "I am a new user";
            this.chkNewUser.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.UserDefined;
            this.chkNewUser.Properties.ImageIndexChecked = 38;
            this.chkNewUser.Properties.ImageIndexUnchecked = 37;
            this.chkNewUser.Properties.Images = this.Images16x16;
            this.chkNewUser.Properties.LookAndFeel.Style = DevExpress.ZenmeRix.Controls.LookAndFeel.LookAndFeelStyle.Flat;
            this.chkNewUser.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
            this.chkNewUser.Properties.RadioGroupIndex = 1;
            this.chkNewUser.Size = new System.Drawing.Size(121, 22);
            this.chkNewUser.TabIndex = 0;
            // 
            // chkExpert
            // 
            this.chkExpert.Location = new System.Drawing.Point(0, 90);
            this.chkExpert.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.chkExpert.Name = "chkExpert";
            this.chkExpert.Properties.AllowFocused = false;
            this.chkExpert.Properties.Appearance.Font = new System.Drawing.Font("Segoe UI", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.chkExpert.Properties.Appearance.Options.UseFont = true;
            this.chkExpert.Properties.AutoWidth = true;
            this.chkExpert.Properties.Caption = "I am an expert user";
            this.chkExpert.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.UserDefined;
            this.chkExpert.Properties.ImageIndexChecked = 38;
            this.chkExpert.Properties.ImageIndexUnchecked = 37;
            this.chkExpert.Properties.Images = this.Images16x16;
            this.chkExpert.Properties.LookAndFeel.Style = DevExpress.ZenmeRix.Controls.LookAndFeel.LookAndFeelStyle.Flat;
            this.chkExpert.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
            this.chkExpert.Properties.RadioGroupIndex = 1;
            this.chkExpert.Size = new System.Drawing.Size(143, 22);
            this.chkExpert.TabIndex = 1;
            this.chkExpert.TabStop = false;
            // 
            // labelControl1
            // 
            this.labelControl1.Appearance.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.labelControl1.Appearance.TextOptions.HAlignment = DevExpress.ZenmeRix.Controls.Utils.HorzAlignment.Near;
            this.labelControl1.Appearance.TextOptions.Trimming = DevExpress.ZenmeRix.Controls.Utils.Trimming.None;
            this.labelControl1.Appearance.TextOptions.VAlignment = DevExpress.ZenmeRix.Controls.Utils.VertAlignment.Top;
            this.labelControl1.Appearance.TextOptions.WordWrap = DevExpress.ZenmeRix.Controls.Utils.WordWrap.NoWrap;
            this.labelControl1.AutoSizeMode = DevExpress.ZenmeRix.Controls.XtraEditors.LabelAutoSizeMode.Vertical;
            this.labelControl1.Location = new System.Drawing.Point(17, 22);
            this.labelControl1.Margin = new System.Windows.Forms.Padding(0);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(485, 65);
            this.labelControl1.TabIndex = 2;
            this.labelControl1.Text = resources.GetString("labelControl1.Text");
            // 
            // labelControl2
            // 
            this.labelControl2.Appearance.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.labelControl2.Appearance.TextOptions.HAlignment = DevExpress.ZenmeRix.Controls.Utils.HorzAlignment.Near;
            this.labelControl2.Appearance.TextOptions.Trimming = DevExpress.ZenmeRix.Controls.Utils.Trimming.None;
            this.labelControl2.Appearance.TextOptions.VAlignment = DevExpress.ZenmeRix.Controls.Utils.VertAlignment.Top;
            this.labelControl2.Appearance.TextOptions.WordWrap = DevExpress.ZenmeRix.Controls.Utils.WordWrap.NoWrap;
            this.labelControl2.AutoSizeMode = DevExpress.ZenmeRix.Controls.XtraEditors.LabelAutoSizeMode.Vertical;
            this.labelControl2.Location = new System.Drawing.Point(17, 112);
            this.labelControl2.Margin = new System.Windows.Forms.Padding(0);
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.Size = new System.Drawing.Size(485, 52);
            this.labelControl2.TabIndex = 3;
            this.labelControl2.Text = "This advanced mode is good for developers with CodeRush experience or who have ti" +
    "me to dive in and learn its features. Every feature is turned on with an emphas" +
    "is on maximum developer efficiency.";
            // 
            // chkLoadManually
            // 
            this.chkLoadManually.Location = new System.Drawing.Point(0, 167);
            this.chkLoadManually.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.chkLoadManually.Name = "chkLoadManually";
            this.chkLoadManually.Properties.AllowFocused = false;
            this.chkLoadManually.Properties.Appearance.Font = new System.Drawing.Font("Segoe UI", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.chkLoadManually.Properties.Appearance.Options.UseFont = true;
            this.chkLoadManually.Properties.AutoWidth = true;
            this.chkLoadManually.Properties.Caption = "Load manually";
            this.chkLoadManually.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.UserDefined;
            this.chkLoadManually.Properties.ImageIndexChecked = 342;
            this.chkLoadManually.Properties.ImageIndexUnchecked = 343;
            this.chkLoadManually.Properties.Images = this.Images16x16;
            this.chkLoadManually.Properties.LookAndFeel.Style = DevExpress.ZenmeRix.Controls.LookAndFeel.LookAndFeelStyle.Flat;
            this.chkLoadManually.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
            this.chkLoadManually.Size = new System.Drawing.Size(96, 22);
            this.chkLoadManually.TabIndex = 4;
            // 
            // labelControl3
            // 
            this.labelControl3.Appearance.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.labelControl3.Appearance.TextOptions.HAlignment = DevExpress.ZenmeRix.Controls.Utils.HorzAlignment.Near;
            this.labelControl3.Appearance.TextOptions.Trimming = DevExpress.ZenmeRix.Controls.Utils.Trimming.None;
            this.labelControl3.Appearance.TextOptions.VAlignment = DevExpress.ZenmeRix.Controls.Utils.VertAlignment.Top;
            this.labelControl3.Appearance.TextOptions.WordWrap = DevExpress.ZenmeRix.Controls.Utils.WordWrap.NoWrap;
            this.labelControl3.AutoSizeMode = DevExpress.ZenmeRix.Controls.XtraEditors.LabelAutoSizeMode.Vertical;
            this.labelControl3.Location = new System.Drawing.Point(17, 189);
            this.labelControl3.Margin = new System.Windows.Forms.Padding(0);
            this.labelControl3.Name = "labelControl3";
            this.labelControl3.Size = new System.Drawing.Size(485, 31);
            this.labelControl3.TabIndex = 5;
            this.labelControl3.Text = "Load DevExpress tools manually from the main menu. This behavior may be changed " +
    "later from the DevExpress options dialog.";
            // 
            // FirstRunControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.labelControl3);
            this.Controls.Add(this.chkLoadManually);
            this.Controls.Add(this.labelControl2);
            this.Controls.Add(this.labelControl1);
            this.Controls.Add(this.chkExpert);
            this.Controls.Add(this.chkNewUser);
            this.Name = "FirstRunControl";
            this.Size = new System.Drawing.Size(502, 224);
            ((System.ComponentModel.ISupportInitialize)(this.chkNewUser.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkExpert.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkLoadManually.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkNewUser;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkExpert;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl labelControl1;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl labelControl2;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkLoadManually;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl labelControl3;
    }
}
