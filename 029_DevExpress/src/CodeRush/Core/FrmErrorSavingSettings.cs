/*
 * Shows a modal dialog saying that saving settings failed, and lets the user retry, ignore the
 * error, or open the folder that holds the file. Each ShowError overload closes any dialog still
 * held in the shared static _Instance, builds a form for one of two targets, and shows it over the
 * IDE. The two targets are a DecoupledStorage, or a file name with an object and a
 * SettingsFileType. The constructors display the exception message and call UpdateUI, which
 * renames the retry button when the target file is read-only. Retrying clears that attribute if
 * needed, closes the form, then repeats the save through the storage or through the serializer
 * matching the file type.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace DevExpress.CodeRush.Core {
    internal class FrmErrorSavingSettings : Form {
        /// <summary>
        /// Which of these fields are set depends on the constructor: either only _Storage, or
        /// _FileName, _Object and _FileType with _Storage left null.
        /// </summary>
        private SettingsFileType _FileType;
        private DecoupledStorage _Storage;
        private string _FileName;
        private object _Object;

        private IContainer components = null;
        private SimpleButton btnTryAgain;
        private SimpleButton btnIgnore;
        private LabelControl lblErrorOccurred;
        private TextBox txtError;
        private SimpleButton btnOpenFolder;
        /// <summary>
        /// Set only by UpdateUI; tells the retry handler to clear the read-only attribute before
        /// saving.
        /// </summary>
        private bool _IsReadOnlyFile;
        /// <summary>
        /// The dialog currently shown, so a later error closes it instead of stacking a second
        /// dialog.
        /// </summary>
        private static FrmErrorSavingSettings _Instance;

        public FrmErrorSavingSettings() {
            InitializeComponent();
        }

        public FrmErrorSavingSettings(string fileName, object obj, SettingsFileType fileType, Exception ex) :
            this() {
            _FileType = fileType;
            _FileName = fileName;
            _Object = obj;
            txtError.Text = ex.Message;
            UpdateUI();
        }

        public FrmErrorSavingSettings(DecoupledStorage storage, Exception ex) :
            this() {
            _Storage = storage;
            txtError.Text = ex.Message;
            UpdateUI();
        }

        private void UpdateUI() {
            string fileName = GetTargetFileName();
            // A missing file or one without ReadOnly keeps "Try Again"; an existing read-only file
            // switches the button to "Overwrite".
            if(File.Exists(fileName) && (File.GetAttributes(fileName) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly) {
                _IsReadOnlyFile = true;
                btnTryAgain.Text = "Overwrite";
            }
        }

        delegate void TryAgain();

        private string GetTargetFileName() {
            // Storage targets take precedence, so _FileName is used only when no storage was
            // given.
            if(_Storage != null)
                return _Storage.FileName;
            return _FileName;
        }

        private static void ClosePreviousForm() {
            if(_Instance != null) {
                _Instance.Close();
                _Instance = null;
            }
        }

        private void btnIgnore_Click(object sender, EventArgs e) {
            Close();
        }

        private void btnTryAgain_Click(object sender, EventArgs e) {
            if(_IsReadOnlyFile) {
                string fileName = GetTargetFileName();
                var attributes = File.GetAttributes(fileName);
                // XOR flips the flag, which UpdateUI found set, so it is cleared: ReadOnly|Archive
                // becomes Archive.
                attributes ^= FileAttributes.ReadOnly;
                File.SetAttributes(fileName, attributes);
            }

            TryAgain tryAgain = new TryAgain(() => {
                if(_Storage != null) {
                    // Marking the storage modified comes before the write, so the write has
                    // pending changes to save.
                    _Storage.Modified = true;
                    _Storage.WriteStorageData();
                    return;
                }
                switch(_FileType) {
                    case SettingsFileType.SMARTXML: CodeRush.Serialization.SmartSaveXml(_Object, _FileName); break;
                    case SettingsFileType.XML: CodeRush.Serialization.SaveToXMLFile(_Object, _FileName); break;
                    case SettingsFileType.BIN: CodeRush.Serialization.SaveToBinaryFile(_Object, _FileName); break;
                }

            });
            // The form closes before the save repeats, so a fresh error reported through ShowError
            // closes this instance and opens its own dialog.
            Close();
            this.Invoke(tryAgain);

        }

        internal static void ShowError(string fileName, object obj, SettingsFileType fileType, Exception ex) {
            ClosePreviousForm();
            FrmErrorSavingSettings error = new FrmErrorSavingSettings(fileName, obj, fileType, ex);
            _Instance = error;
            // ShowDialog blocks until the form closes and does not dispose a modal form, so it is
            // disposed explicitly.
            error.ShowDialog(CodeRush.IDE);
            error.Dispose();
        }

        internal static void ShowError(DecoupledStorage storage, Exception error) {
            ClosePreviousForm();
            FrmErrorSavingSettings form = new FrmErrorSavingSettings(storage, error);
            _Instance = form;
            form.ShowDialog(CodeRush.IDE);
            form.Dispose();
        }

        private void FrmErrorSavingSettings_KeyPress(object sender, KeyPressEventArgs e) {
            // Character 27 is Escape; KeyPreview lets the form see it before the focused control.
            if(e.KeyChar == ((char)27))
                Close();
        }

        private void btnOpenFolder_Click(object sender, EventArgs e) {
            string dir = Path.GetDirectoryName(GetTargetFileName());
            // Quotes keep a folder path containing spaces as a single argument.
            System.Diagnostics.Process.Start("explorer.exe", "\"" + dir + "\"");
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if(disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.btnTryAgain = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.btnIgnore = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.lblErrorOccurred = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.txtError = new System.Windows.Forms.TextBox();
            this.btnOpenFolder = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.SuspendLayout();
            // 
            // btnTryAgain
            // 
            this.btnTryAgain.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnTryAgain.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnTryAgain.Location = new System.Drawing.Point(278, 117);
            this.btnTryAgain.Name = "btnTryAgain";
            this.btnTryAgain.Size = new System.Drawing.Size(88, 24);
            this.btnTryAgain.TabIndex = 2;
            this.btnTryAgain.Text = "Try Again";
            this.btnTryAgain.Click += new System.EventHandler(this.btnTryAgain_Click);
            // 
            // btnIgnore
            // 
            this.btnIgnore.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnIgnore.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnIgnore.Location = new System.Drawing.Point(372, 117);
            this.btnIgnore.Name = "btnIgnore";
            this.btnIgnore.Size = new System.Drawing.Size(88, 24);
            this.btnIgnore.TabIndex = 3;
            this.btnIgnore.Text = "Ignore";
            this.btnIgnore.Click += new System.EventHandler(this.btnIgnore_Click);
            // 
            // lblErrorOccurred
            // 
            this.lblErrorOccurred.Location = new System.Drawing.Point(15, 19);
            this.lblErrorOccurred.Name = "lblErrorOccurred";
            this.lblErrorOccurred.Size = new System.Drawing.Size(233, 13);
            this.lblErrorOccurred.TabIndex = 4;
            this.lblErrorOccurred.Text = " The following error occurred writing to filename:";
            // 
            // txtError
            // 
            this.txtError.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtError.Enabled = false;
            this.txtError.Location = new System.Drawing.Point(15, 38);
            this.txtError.Multiline = true;
            this.txtError.Name = "txtError";
            this.txtError.ReadOnly = true;
            this.txtError.ShortcutsEnabled = false;
            this.txtError.Size = new System.Drawing.Size(445, 73);
            this.txtError.TabIndex = 7;
            this.txtError.TabStop = false;
            // 
            // btnOpenFolder
            // 
            this.btnOpenFolder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOpenFolder.Location = new System.Drawing.Point(15, 117);
            this.btnOpenFolder.Name = "btnOpenFolder";
            this.btnOpenFolder.Size = new System.Drawing.Size(139, 24);
            this.btnOpenFolder.TabIndex = 8;
            this.btnOpenFolder.Text = "Open Containing Folder";
            this.btnOpenFolder.Click += new System.EventHandler(this.btnOpenFolder_Click);
            // 
            // FrmErrorSavingSettings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(472, 153);
            this.Controls.Add(this.btnOpenFolder);
            this.Controls.Add(this.txtError);
            this.Controls.Add(this.lblErrorOccurred);
            this.Controls.Add(this.btnIgnore);
            this.Controls.Add(this.btnTryAgain);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmErrorSavingSettings";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Error Saving Settings";
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.FrmErrorSavingSettings_KeyPress);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
