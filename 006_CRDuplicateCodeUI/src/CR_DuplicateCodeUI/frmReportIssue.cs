using System.Drawing;
using System.Windows.Forms;

namespace CR_DuplicateCodeUI {
	/// <summary>
	/// Shows the report of an issue (InfoText) for the user to copy and send; nothing is sent from
	/// here.
	/// </summary>
	public class frmReportIssue : Form {
		readonly TextBox _Info = new TextBox();

		public frmReportIssue() {
			Text = "Report Issue";
			ClientSize = new Size(520, 360);
			StartPosition = FormStartPosition.CenterParent;
			_Info.Multiline = true;
			_Info.ReadOnly = true;
			_Info.ScrollBars = ScrollBars.Both;
			_Info.Dock = DockStyle.Fill;
			Button close = new Button();
			close.Text = "Close";
			close.Dock = DockStyle.Bottom;
			close.DialogResult = DialogResult.OK;
			Controls.Add(_Info);
			Controls.Add(close);
			AcceptButton = close;
		}

		public string InfoText {
			get { return _Info.Text; }
			set { _Info.Text = value; }
		}
	}
}
