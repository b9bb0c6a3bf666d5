namespace Refactor_CreateMethodContract
{
    partial class OptAddContract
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
            this.chkProvideContractMessage = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.chkProvideContractMessage.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // chkProvideContractMessage
            // 
            this.chkProvideContractMessage.Location = new System.Drawing.Point(21, 22);
            this.chkProvideContractMessage.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.chkProvideContractMessage.Name = "chkProvideContractMessage";
            this.chkProvideContractMessage.Properties.Caption = "Provide default error message";
            this.chkProvideContractMessage.Size = new System.Drawing.Size(453, 24);
            this.chkProvideContractMessage.TabIndex = 0;
            // 
            // OptAddContract
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.Controls.Add(this.chkProvideContractMessage);
            this.Margin = new System.Windows.Forms.Padding(6, 8, 6, 8);
            this.Name = "OptAddContract";
            this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptCreateCaseBlocks_CommitChanges);
            this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptCreateCaseBlocks_PreparePage);
            this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptCreateCaseBlocks_RestoreDefaults);
            ((System.ComponentModel.ISupportInitialize)(this.chkProvideContractMessage.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkProvideContractMessage;

    }
}
