using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace ValbeTix
{
    public partial class OptOptionsDialog
    {
        #region Component Designer generated code
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
			this.chkIsModal = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			((System.ComponentModel.ISupportInitialize)(this.chkIsModal.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// chkIsModal
			// 
			this.chkIsModal.Location = new System.Drawing.Point(3, 3);
			this.chkIsModal.Name = "chkIsModal";
			this.chkIsModal.Properties.AutoWidth = true;
			this.chkIsModal.Properties.Caption = "Make dialog modal";
			this.chkIsModal.Size = new System.Drawing.Size(110, 19);
			this.chkIsModal.TabIndex = 1;
			// 
			// OptOptionsDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Controls.Add(this.chkIsModal);
			this.Name = "OptOptionsDialog";
			this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptOptionsDialog_CommitChanges);
			this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptOptionsDialog_PreparePage);
			this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptOptionsDialog_RestoreDefaults);
			((System.ComponentModel.ISupportInitialize)(this.chkIsModal.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);

        }

        #endregion
		private CheckEdit chkIsModal;
	}
}
