/*
 * Asks the user whether to save modified text buffers that have no open window, and saves them if
 * the user agrees. SaveBuffers filters the given buffers, lists their file names in this
 * designer-built form, and shows it modally over the IDE. Only a Yes result saves; No, Escape or
 * closing the form leaves every buffer unsaved.
 */
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using Microsoft.VisualStudio.Shell.Interop;

using DevExpress.CodeRush.Core;

namespace DevExpress.ZenmeRix.Undo {
	using static DevExpress.ZenmeRix.Interop.VisualStudioServices;
	using DevExpress.ZenmeRix.TextBuffers;

	internal class SaveItemsDialog : Form {
		private System.Windows.Forms.ListBox lstFiles;
		private System.Windows.Forms.Label lblQuestion;
		private System.Windows.Forms.Button btnYes;
		private System.Windows.Forms.Button btnNo;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public SaveItemsDialog() {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent(){ 
			this.lstFiles = new System.Windows.Forms.ListBox();
			this.lblQuestion = new System.Windows.Forms.Label();
			this.btnYes = new System.Windows.Forms.Button();
			this.btnNo = new System.Windows.Forms.Button();

			this.SuspendLayout();

			// 
			// lstFiles
			// 
			lstFiles.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;			
			lstFiles.Location = new System.Drawing.Point(16, 31);
			lstFiles.Name = "lstFiles";
			lstFiles.Size = new System.Drawing.Size(452, 238);
			lstFiles.TabIndex = 1;
			
			// 
			// lblQuestion
			// 
			lblQuestion.AutoSize = true;
			lblQuestion.Location = new System.Drawing.Point(14, 9);
			lblQuestion.Name = "lblQuestion";
			lblQuestion.Size = new System.Drawing.Size(191, 16);
			lblQuestion.TabIndex = 0;
			lblQuestion.Text = "&Save changes to the following items?";
			
			// 
			// btnYes
			// 
			btnYes.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			btnYes.DialogResult = System.Windows.Forms.DialogResult.Yes;
			btnYes.Location = new System.Drawing.Point(313, 282);
			btnYes.Name = "btnYes";
			btnYes.TabIndex = 2;
			btnYes.Text = "&Yes";
			
			// 
			// btnNo
			// 
			btnNo.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			btnNo.DialogResult = System.Windows.Forms.DialogResult.No;
			btnNo.Location = new System.Drawing.Point(392, 282);
			btnNo.Name = "btnNo";
			btnNo.TabIndex = 3;
			btnNo.Text = "&No";
			
			// 
			// SaveItemsDialog
			// 
			this.AcceptButton = btnYes;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = btnNo;
			this.ClientSize = new System.Drawing.Size(484, 321);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		btnNo,
																		btnYes,
																		lblQuestion,
																		lstFiles});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SaveItemsDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "ZenmeRix Undo Management";
			this.ResumeLayout(false);
		}
		#endregion

		public static void SaveBuffers(TextBuffer[] buffers) {
			if (buffers == null)
				return;
			ArrayList unsavedBuffersList = new ArrayList(buffers.Length);
			foreach (TextBuffer buffer in buffers) {
				// Buffers still shown in a window are skipped, as are unmodified ones; for
				// example, of three buffers where only one is modified and windowless, only that
				// one is listed.
				if ((buffer.WindowCount == 0) && buffer.IsModified) {
					unsavedBuffersList.Add(buffer);
				}
			}
			TextBuffer[] unsavedBuffers = (TextBuffer[])unsavedBuffersList.ToArray(typeof(TextBuffer));
			// With nothing to save, no dialog appears.
			if (unsavedBuffers.Length == 0)
				return;
			using (SaveItemsDialog dlg = new SaveItemsDialog()) {
				foreach (TextBuffer buffer in unsavedBuffers) {
					// Only the file name is listed, so two paths ending in the same name show
					// identical entries.
					dlg.lstFiles.Items.Add(System.IO.Path.GetFileName(buffer.FullName));
				}
				DialogResult dlgResult = dlg.ShowDialog(DevExpress.CodeRush.Core.CodeRush.IDE);
				if (dlgResult == DialogResult.Yes) {
					foreach (TextBuffer buffer in unsavedBuffers) {
						// Each buffer is force-saved through the running document table, picked
						// out by its document cookie.
						VsRunningDocumentTable.SaveDocuments((uint)__VSRDTSAVEOPTIONS.RDTSAVEOPT_ForceSave,
															 null, 
															 uint.MaxValue,
															 (uint)buffer.DocCookie);
					}
				}
			}
		}

	}
}
