/*
 * Modal dialog that names an assembly that couldn't be resolved and lets the user browse for its
 * file. OK closes with DialogResult.OK; Skip, and Esc through CancelButton, close with Cancel.
 */
namespace CR_DecompilerUI
{
    using DevExpress.ZenmeRix.Controls.XtraEditors;
    using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    public class FileSelector : XtraForm
    {
        private IContainer components = null;
        private LabelControl lblCanNotBeResolved;
        private LabelControl lblName;
        private LabelControl lblPleaseSelect;
        private ButtonEdit bthFilePath;
        private SimpleButton btnOK;
        private SimpleButton btnSkip;
        private OpenFileDialog openAssemblyDialog;

        public FileSelector(string assemblyName, string directory)
        {
            this.InitializeComponent();
            this.lblName.Text = assemblyName;
            this.openAssemblyDialog.InitialDirectory = directory;
        }

        /// <summary>
        /// The path box is read-only, so choosing a file in this open dialog is the only way to set
        /// the path; cancelling the dialog keeps the previous path.
        /// </summary>
        private void bthFilePath_Click(object sender, EventArgs e)
        {
            if (this.openAssemblyDialog.ShowDialog() == DialogResult.OK)
            {
                this.bthFilePath.Text = this.openAssemblyDialog.FileName;
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // OK closes without requiring a chosen file; AssemblyPath then holds the box's
            // initially empty text.
            base.DialogResult = DialogResult.OK;
            base.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblCanNotBeResolved = new LabelControl();
            this.lblName = new LabelControl();
            this.lblPleaseSelect = new LabelControl();
            this.bthFilePath = new ButtonEdit();
            this.btnOK = new SimpleButton();
            this.btnSkip = new SimpleButton();
            this.openAssemblyDialog = new OpenFileDialog();
            ((ISupportInitialize)this.bthFilePath.Properties).BeginInit();
            base.SuspendLayout();
            this.lblCanNotBeResolved.Location = new System.Drawing.Point(12, 12);
            this.lblCanNotBeResolved.Name = "lblCanNotBeResolved";
            this.lblCanNotBeResolved.Size = new System.Drawing.Size(307, 13);
            this.lblCanNotBeResolved.TabIndex = 0;
            this.lblCanNotBeResolved.Text = "The following assembly name can not be resolved automatically:";
            this.lblName.Location = new System.Drawing.Point(12, 40);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(0, 13);
            this.lblName.TabIndex = 1;
            this.lblPleaseSelect.Location = new System.Drawing.Point(12, 80);
            this.lblPleaseSelect.Name = "lblPleaseSelect";
            this.lblPleaseSelect.Size = new System.Drawing.Size(0xc2, 13);
            this.lblPleaseSelect.TabIndex = 2;
            this.lblPleaseSelect.Text = "Please select the assembly file manually:";
            this.bthFilePath.EditValue = "";
            this.bthFilePath.Location = new System.Drawing.Point(12, 0x63);
            this.bthFilePath.Name = "bthFilePath";
            this.bthFilePath.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton() });
            this.bthFilePath.Properties.ReadOnly = true;
            this.bthFilePath.Size = new System.Drawing.Size(0x1c9, 20);
            this.bthFilePath.TabIndex = 3;
            this.bthFilePath.Click += new EventHandler(this.bthFilePath_Click);
            this.btnOK.Location = new System.Drawing.Point(0x139, 0x83);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(0x4b, 0x17);
            this.btnOK.TabIndex = 4;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            this.btnSkip.DialogResult = DialogResult.Cancel;
            this.btnSkip.Location = new System.Drawing.Point(0x18a, 0x83);
            this.btnSkip.Name = "btnSkip";
            this.btnSkip.Size = new System.Drawing.Size(0x4b, 0x17);
            this.btnSkip.TabIndex = 5;
            this.btnSkip.Text = "Skip";
            this.openAssemblyDialog.Filter = "Assembly files (*.exe, *.dll, *.mcl)|*.exe;*.dll;*.mcl|All files (*.*)|*.*";
            base.AcceptButton = this.btnOK;
            base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.CancelButton = this.btnSkip;
            base.ClientSize = new System.Drawing.Size(0x1e5, 0xa6);
            base.Controls.Add(this.btnSkip);
            base.Controls.Add(this.btnOK);
            base.Controls.Add(this.bthFilePath);
            base.Controls.Add(this.lblPleaseSelect);
            base.Controls.Add(this.lblName);
            base.Controls.Add(this.lblCanNotBeResolved);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "AssemblyFileSelector";
            base.ShowIcon = false;
            base.ShowInTaskbar = false;
            this.Text = "Assembly File Selector";
            ((ISupportInitialize)this.bthFilePath.Properties).EndInit();
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        /// <summary>
        /// Reads the text of the path box, not the file dialog.
        /// </summary>
        public string AssemblyPath
        {
            get
            {
                return this.bthFilePath.Text;
            }
        }
    }
}
