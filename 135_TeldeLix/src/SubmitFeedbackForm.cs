/*
 * Collects typed feedback and an optional file path in a modal form, and sends them as an email
 * message through the message's send dialog. Clicking Send reads the memo text and closes the form
 * at once if it is empty. Otherwise it builds a message with a fixed recipient and the form
 * caption as subject, tries to attach the chosen file, then sends. Attaching runs before the body
 * is set because a failed attach appends a note to the body, which is passed by reference.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Net.Email;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using Message = DevExpress.CodeRush.Net.Email.Message;
namespace TeldeLix {
	public class SubmitFeedbackForm : ZenmeRixForm{
		private IContainer components;
		private SimpleButton btnOK;
		private SimpleButton btnCancel;
		private MemoEdit memoEdit;
		private LabelControl lblTop;
		private PanelControl pnlTop;
		private PanelControl pnlBottom;
		private LabelControl lblAttachment;
		private ButtonEdit attachmentEdit1;
		private LabelControl labelControl1;
		public SubmitFeedbackForm () {
			InitializeComponent();
		}
		/// <summary>
		/// A blank or nonexistent path is silently skipped; only an exception while attaching adds
		/// the note line to the end of the body.
		/// </summary>
		void AddAttachments(Message message, ref string messageBody) {
			string filePath = attachmentEdit1.Text;
			try {
				if(!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
					message.Attachments.Add(new Attachment(Path.GetFileName(filePath), filePath));
			}
			catch {
				messageBody += string.Format("** Could not attach a file: {0}{1}", filePath, Environment.NewLine);
			}
		}
		void SendEmailMessage(Message message) {
			try {
				message.SendDialog();
			}
			catch( Exception ex ) {
				MessageBox.Show("An error has occurred while sending a message: " + ex.Message);
			}
			finally {
				// Closing in finally dismisses the form even after a failed send and its error
				// box, so the typed text is lost.
				this.Close();
			}
		}
		private void btnOK_Click (object sender, System.EventArgs e) {
			string messageBody = memoEdit.Text;
			if(string.IsNullOrEmpty(messageBody)) {
				this.Close();
				return;
			}
			Message message = new Message();
			message.To.Add(new Recipient("Northwind Help Desk", "help@northwind.example"));
			message.Subject = Text;
			AddAttachments(message, ref messageBody);
			message.Body = messageBody;
			SendEmailMessage(message);
		}
		void attachmentEdit1_ButtonClick(object sender, ButtonPressedEventArgs e) {
			using(OpenFileDialog dialog = new OpenFileDialog()) {
				if(dialog.ShowDialog(this) == DialogResult.OK) {
					attachmentEdit1.Text = dialog.FileName;
				}
			}
		}
		protected override void Dispose(bool disposing) {
			if(disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#region Windows Form Designer generated code
		private void InitializeComponent() {
			ComponentResourceManager resources = new ComponentResourceManager(typeof(SubmitFeedbackForm));
			this.btnOK = new SimpleButton();
			this.btnCancel = new SimpleButton();
			this.memoEdit = new MemoEdit();
			this.lblTop = new LabelControl();
			this.pnlTop = new PanelControl();
			this.labelControl1 = new LabelControl();
			this.pnlBottom = new PanelControl();
			this.attachmentEdit1 = new ButtonEdit();
			this.lblAttachment = new LabelControl();
			((ISupportInitialize)(this.memoEdit.Properties)).BeginInit();
			((ISupportInitialize)(this.pnlTop)).BeginInit();
			this.pnlTop.SuspendLayout();
			((ISupportInitialize)(this.pnlBottom)).BeginInit();
			this.pnlBottom.SuspendLayout();
			((ISupportInitialize)(this.attachmentEdit1.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = DialogResult.OK;
			this.btnOK.Location = new Point(715, 15);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new Size(68, 30);
			this.btnOK.TabIndex = 10;
			this.btnOK.Text = "Send";
			this.btnOK.Click += new EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.Location = new Point(789, 15);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new Size(68, 30);
			this.btnCancel.TabIndex = 11;
			this.btnCancel.Text = "Cancel";
			// 
			// memoEdit
			// 
			this.memoEdit.Dock = DockStyle.Fill;
			this.memoEdit.Location = new Point(0, 97);
			this.memoEdit.Name = "memoEdit";
			this.memoEdit.Size = new Size(869, 378);
			this.memoEdit.TabIndex = 6;
			// 
			// lblTop
			// 
			this.lblTop.AutoSizeMode = LabelAutoSizeMode.Vertical;
			this.lblTop.Location = new Point(12, 12);
			this.lblTop.Name = "lblTop";
			this.lblTop.Size = new Size(845, 19);
			this.lblTop.TabIndex = 1;
			this.lblTop.Text = "Thank you for using our products! Please use this form to send us your feedback or questions.\r\n";
			// 
			// pnlTop
			// 
			this.pnlTop.BorderStyle = BorderStyles.NoBorder;
			this.pnlTop.Controls.Add(this.labelControl1);
			this.pnlTop.Controls.Add(this.lblTop);
			this.pnlTop.Dock = DockStyle.Top;
			this.pnlTop.Location = new Point(0, 0);
			this.pnlTop.Name = "pnlTop";
			this.pnlTop.Size = new Size(869, 97);
			this.pnlTop.TabIndex = 8;
			// 
			// labelControl1
			// 
			this.labelControl1.Appearance.ForeColor = Color.Gray;
			this.labelControl1.Appearance.Options.UseForeColor = true;
			this.labelControl1.AutoSizeMode = LabelAutoSizeMode.Vertical;
			this.labelControl1.Location = new Point(12, 46);
			this.labelControl1.Name = "labelControl1";
			this.labelControl1.Size = new Size(845, 38);
			this.labelControl1.TabIndex = 2;
			this.labelControl1.Text = resources.GetString("labelControl1.Text");
			// 
			// pnlBottom
			// 
			this.pnlBottom.BorderStyle = BorderStyles.NoBorder;
			this.pnlBottom.Controls.Add(this.attachmentEdit1);
			this.pnlBottom.Controls.Add(this.lblAttachment);
			this.pnlBottom.Controls.Add(this.btnOK);
			this.pnlBottom.Controls.Add(this.btnCancel);
			this.pnlBottom.Dock = DockStyle.Bottom;
			this.pnlBottom.Location = new Point(0, 475);
			this.pnlBottom.Name = "pnlBottom";
			this.pnlBottom.Size = new Size(869, 57);
			this.pnlBottom.TabIndex = 9;
			// 
			// attachmentEdit1
			// 
			this.attachmentEdit1.Location = new Point(99, 16);
			this.attachmentEdit1.Name = "attachmentEdit1";
			this.attachmentEdit1.Properties.Buttons.AddRange(new EditorButton[] {
				new EditorButton()});
			this.attachmentEdit1.Properties.TextEditStyle = TextEditStyles.HideTextEditor;
			this.attachmentEdit1.Size = new Size(371, 26);
			this.attachmentEdit1.TabIndex = 9;
			this.attachmentEdit1.ButtonClick += new ButtonPressedEventHandler(this.attachmentEdit1_ButtonClick);
			// 
			// lblAttachment
			// 
			this.lblAttachment.Location = new Point(6, 19);
			this.lblAttachment.Name = "lblAttachment";
			this.lblAttachment.Size = new Size(87, 19);
			this.lblAttachment.TabIndex = 7;
			this.lblAttachment.Text = "Attachment:";
			// 
			// SubmitFeedbackForm
			// 
			this.AutoScaleDimensions = new SizeF(9F, 20F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(869, 532);
			this.Controls.Add(this.memoEdit);
			this.Controls.Add(this.pnlBottom);
			this.Controls.Add(this.pnlTop);
			this.FormBorderStyle = FormBorderStyle.FixedSingle;
			this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SubmitFeedbackForm";
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "CodeRush Feedback";
			((ISupportInitialize)(this.memoEdit.Properties)).EndInit();
			((ISupportInitialize)(this.pnlTop)).EndInit();
			this.pnlTop.ResumeLayout(false);
			((ISupportInitialize)(this.pnlBottom)).EndInit();
			this.pnlBottom.ResumeLayout(false);
			this.pnlBottom.PerformLayout();
			((ISupportInitialize)(this.attachmentEdit1.Properties)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion
	}
}
