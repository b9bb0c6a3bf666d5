using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.CodeRush.UserControls {
	/// <summary>
	/// The dialog that edits the parameters of a context: one line of text, accepted with OK.
	/// </summary>
	public class GetParamValueForm : Form {
		readonly TextBox _Value;

		GetParamValueForm(string contextName, string value) {
			Text = "Parameters";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = false;
			MaximizeBox = false;
			ShowInTaskbar = false;
			ClientSize = new Size(360, 96);
			Label caption = new Label { Text = "Parameters for " + contextName + ":", Location = new Point(8, 8), Size = new Size(344, 20) };
			_Value = new TextBox { Text = value, Location = new Point(8, 30), Size = new Size(344, 20) };
			Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(196, 62), Size = new Size(75, 25) };
			Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(277, 62), Size = new Size(75, 25) };
			Controls.AddRange(new Control[] { caption, _Value, ok, cancel });
			AcceptButton = ok;
			CancelButton = cancel;
		}

		/// <summary>
		/// Asks for the parameters of the context, starting from value; true (with value set to
		/// the text entered) when the user accepts.
		/// </summary>
		public static bool GetValues(string contextName, IWin32Window owner, ref string value) {
			using (GetParamValueForm form = new GetParamValueForm(contextName, value)) {
				if (form.ShowDialog(owner) != DialogResult.OK)
					return false;
				value = form._Value.Text;
				return true;
			}
		}
	}
}
