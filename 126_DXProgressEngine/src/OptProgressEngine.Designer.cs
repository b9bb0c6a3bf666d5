namespace DX_ProgressEngine
{
    partial class OptProgressEngine
    {
        public OptProgressEngine()
        {
            InitializeComponent();
        }

        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        private void InitializeComponent()
        {
            this.chkEditEnabled = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEditEnabled.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            this.chkEditEnabled.Location = new System.Drawing.Point(3, 3);
            this.chkEditEnabled.Name = "chkEditEnabled";
            this.chkEditEnabled.Properties.Caption = "Enabled";
            this.chkEditEnabled.Size = new System.Drawing.Size(76, 18);
            this.chkEditEnabled.TabIndex = 0;
            this.chkEditEnabled.CheckedChanged += new System.EventHandler(this.chkEditEnabled_CheckedChanged);
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.chkEditEnabled);
            this.Name = "OptProgressEngine";
            this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptProgressEngine_PreparePage);
            this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptProgressEngine_RestoreDefaults);
            this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptProgressEngine_CommitChanges);
            ((System.ComponentModel.ISupportInitialize)(this.chkEditEnabled.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkEditEnabled;
    }
}
