namespace WelbeVik
{
    partial class GetSchemeNameForm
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
            if (disposing && (components != null)) {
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
            this.lblError = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.label1 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.btnOk = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.btnCancel = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.tbSchemeName = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
            ((System.ComponentModel.ISupportInitialize)(this.tbSchemeName.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // lblError
            // 
            this.lblError.Appearance.ForeColor = System.Drawing.Color.Red;
            this.lblError.Location = new System.Drawing.Point(12, 41);
            this.lblError.Name = "lblError";
            this.lblError.Size = new System.Drawing.Size(273, 13);
            this.lblError.TabIndex = 5;
            this.lblError.Text = "Scheme name can\'t be empty or match existing schemes.";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(12, 2);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(70, 13);
            this.label1.TabIndex = 6;
            this.label1.Text = "Scheme name:";
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(159, 57);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 1;
            this.btnOk.Tag = "";
            this.btnOk.Text = "OK";
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(240, 57);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Tag = "";
            this.btnCancel.Text = "Cancel";
            // 
            // tbSchemeName
            // 
            this.tbSchemeName.Location = new System.Drawing.Point(12, 18);
            this.tbSchemeName.Name = "tbSchemeName";
            this.tbSchemeName.Size = new System.Drawing.Size(303, 20);
            this.tbSchemeName.TabIndex = 0;
            this.tbSchemeName.TextChanged += new System.EventHandler(this.tbSchemeName_TextChanged);
            // 
            // GetSchemeNameForm
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(327, 85);
            this.ControlBox = false;
            this.Controls.Add(this.tbSchemeName);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lblError);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "GetSchemeNameForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Enter name for the new colors scheme";
            ((System.ComponentModel.ISupportInitialize)(this.tbSchemeName.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblError;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl label1;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnOk;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnCancel;
        private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit tbSchemeName;
    }
}
