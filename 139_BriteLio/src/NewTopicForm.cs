/*
 * A modal dialog collects a topic name and an HTML file name, and typing the topic fills in the
 * file name. The static Show method re-shows the dialog until the user cancels, picks a file not
 * yet in aPath, or agrees to overwrite one. It then passes both names back by reference.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.CodeRush.PlugInCore;
using System.IO;

namespace BriteLio
{
  public class NewTopicForm : DevExpress.CodeRush.PlugInCore.ZenmeRixForm
  {
        private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit edPageName;
        private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit edFileName;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnOK;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnCancel;
        private DevExpress.CodeRush.Core.BubbleHints.BubbleHintController bubbleHintController1;
        private Label lblTopicName;
        private Label lblFileName;

    public NewTopicForm()
    {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();
    }
    
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      base.Dispose( disposing );
    }

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
    private void InitializeComponent() {
      DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo1 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
      DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo2 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
      DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo3 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
      DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo4 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
      DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo5 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
      DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo6 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
      DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo7 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
      this.edPageName = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
      this.edFileName = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
      this.lblTopicName = new System.Windows.Forms.Label();
      this.lblFileName = new System.Windows.Forms.Label();
      this.btnOK = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
      this.btnCancel = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
      this.bubbleHintController1 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintController();
      ((System.ComponentModel.ISupportInitialize)(this.edPageName.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.edFileName.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.bubbleHintController1)).BeginInit();
      this.SuspendLayout();
      // 
      // edPageName
      // 
      bubbleHintInfo1.Active = false;
      bubbleHintInfo1.Caption = "";
      bubbleHintInfo1.Text = "";
      this.bubbleHintController1.SetBubbleHint(this.edPageName, bubbleHintInfo1);
      this.edPageName.EditValue = "";
      this.edPageName.Location = new System.Drawing.Point(96, 9);
      this.edPageName.Name = "edPageName";
      this.edPageName.Properties.Mask.ShowPlaceHolders = false;
      this.edPageName.Size = new System.Drawing.Size(224, 20);
      this.edPageName.TabIndex = 1;
      this.edPageName.EditValueChanged += new System.EventHandler(this.edPageName_EditValueChanged);
      // 
      // edFileName
      // 
      bubbleHintInfo2.Caption = "Must be a valid HTTP filename - i.e., letters, numbers, and underscores, ending " +
          "in .htm or .html";
      this.bubbleHintController1.SetBubbleHint(this.edFileName, bubbleHintInfo2);
      this.edFileName.EditValue = "";
      this.edFileName.Location = new System.Drawing.Point(96, 39);
      this.edFileName.Name = "edFileName";
      this.edFileName.Size = new System.Drawing.Size(224, 20);
      this.edFileName.TabIndex = 3;
      // 
      // lblTopicName
      // 
      this.lblTopicName.AutoSize = true;
      bubbleHintInfo3.Active = false;
      bubbleHintInfo3.Caption = "";
      bubbleHintInfo3.Text = "";
      this.bubbleHintController1.SetBubbleHint(this.lblTopicName, bubbleHintInfo3);
      this.lblTopicName.Location = new System.Drawing.Point(8, 13);
      this.lblTopicName.Name = "lblTopicName";
      this.lblTopicName.Size = new System.Drawing.Size(61, 13);
      this.lblTopicName.TabIndex = 0;
      this.lblTopicName.Text = "Topic name";
      // 
      // lblFileName
      // 
      this.lblFileName.AutoSize = true;
      bubbleHintInfo4.Active = false;
      bubbleHintInfo4.Caption = "";
      bubbleHintInfo4.Text = "";
      this.bubbleHintController1.SetBubbleHint(this.lblFileName, bubbleHintInfo4);
      this.lblFileName.Location = new System.Drawing.Point(8, 43);
      this.lblFileName.Name = "lblFileName";
      this.lblFileName.Size = new System.Drawing.Size(79, 13);
      this.lblFileName.TabIndex = 2;
      this.lblFileName.Text = "HTML file name";
      // 
      // btnOK
      // 
      this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      bubbleHintInfo5.Active = false;
      bubbleHintInfo5.Caption = "";
      bubbleHintInfo5.Text = "";
      this.bubbleHintController1.SetBubbleHint(this.btnOK, bubbleHintInfo5);
      this.btnOK.Location = new System.Drawing.Point(155, 70);
      this.btnOK.Name = "btnOK";
      this.btnOK.Size = new System.Drawing.Size(75, 24);
      this.btnOK.TabIndex = 4;
      this.btnOK.Text = "OK";
      // 
      // btnCancel
      // 
      this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      bubbleHintInfo6.Active = false;
      bubbleHintInfo6.Caption = "";
      bubbleHintInfo6.Text = "";
      this.bubbleHintController1.SetBubbleHint(this.btnCancel, bubbleHintInfo6);
      this.btnCancel.Location = new System.Drawing.Point(243, 70);
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.Size = new System.Drawing.Size(75, 24);
      this.btnCancel.TabIndex = 5;
      this.btnCancel.Text = "Cancel";
      // 
      // bubbleHintController1
      // 
      this.bubbleHintController1.Owner = this;
      // 
      // NewTopicForm
      // 
      this.AcceptButton = this.btnOK;
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
      bubbleHintInfo7.Active = false;
      bubbleHintInfo7.Caption = "";
      bubbleHintInfo7.Text = "";
      this.bubbleHintController1.SetBubbleHint(this, bubbleHintInfo7);
      this.CancelButton = this.btnCancel;
      this.ClientSize = new System.Drawing.Size(330, 104);
      this.Controls.Add(this.btnCancel);
      this.Controls.Add(this.btnOK);
      this.Controls.Add(this.lblFileName);
      this.Controls.Add(this.lblTopicName);
      this.Controls.Add(this.edFileName);
      this.Controls.Add(this.edPageName);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "NewTopicForm";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "New Topic";
      ((System.ComponentModel.ISupportInitialize)(this.edPageName.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.edFileName.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.bubbleHintController1)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
		#endregion

    /// <summary>
    /// Returns true with aTopic and aFileName set only on an accepted OK; on cancel it returns
    /// false and leaves both ref arguments unchanged.
    /// </summary>
    public static bool Show(ref string aTopic, ref string aFileName, string aPath)
    {
        using (NewTopicForm dlgNewTopic = new NewTopicForm()) {
        dlgNewTopic.edPageName.Text = "";
        do {
            if (dlgNewTopic.ShowDialog() != DialogResult.OK) {
                break;
            }
            string path = Path.Combine(aPath, dlgNewTopic.edFileName.Text);
            // Answering No jumps back to the loop, and the same form shows again with the entered
            // values kept.
            if (File.Exists(path) && MessageBox.Show(String.Format("File {0} already exists. Are you sure you want to overwrite it?", path), "New topic", MessageBoxButtons.YesNo) == DialogResult.No) {
                continue;
            }
            aTopic = dlgNewTopic.edPageName.Text;
            aFileName = dlgNewTopic.edFileName.Text;
            return true;
        } while (true);
        return false;
        }
    }

    private void edPageName_EditValueChanged(object sender, EventArgs e) {
            // Example: "Getting Started" becomes "Getting_Started.htm"; any manual file name edit
            // is replaced on the next topic change.
            edFileName.Text = edPageName.Text.Replace(" ", "_") + ".htm";
        }
    }
}
