using System.Windows.Forms;

namespace BriteLio
{
	/// <summary>
	/// Edits the hint of a topic (the text shown over the topic in the guide's tree).
	/// </summary>
	public class frmEditTopicHint : DevExpress.CodeRush.PlugInCore.ZenmeRixForm
	{
		readonly TextBox edHint = new TextBox();

		public frmEditTopicHint()
		{
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new System.Drawing.Size(330, 140);
			edHint.Multiline = true;
			edHint.Location = new System.Drawing.Point(8, 8);
			edHint.Size = new System.Drawing.Size(314, 90);
			Controls.Add(edHint);
			Button btnOK = new Button();
			btnOK.Text = "OK";
			btnOK.DialogResult = DialogResult.OK;
			btnOK.Location = new System.Drawing.Point(155, 106);
			Button btnCancel = new Button();
			btnCancel.Text = "Cancel";
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.Location = new System.Drawing.Point(243, 106);
			Controls.Add(btnOK);
			Controls.Add(btnCancel);
			CancelButton = btnCancel;
		}

		/// <summary>
		/// Shows the hint of the named topic for editing; true with the new hint set, false (hint
		/// unchanged) on cancel.
		/// </summary>
		public static bool Show(string aTopicName, ref string aHint)
		{
			using (frmEditTopicHint dialog = new frmEditTopicHint())
			{
				dialog.Text = "Hint of " + aTopicName;
				dialog.edHint.Text = aHint;
				if (dialog.ShowDialog() != DialogResult.OK)
					return false;
				aHint = dialog.edHint.Text;
				return true;
			}
		}
	}
}
