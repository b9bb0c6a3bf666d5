using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using Label = System.Windows.Forms.Label;

namespace DevExpress.CodeRush.Core
{
	/// <summary>
	/// Asks before a change is applied to files under source control: it lists the files that
	/// must be checked out (all checked), and checks out the ones the user leaves checked.
	/// </summary>
	public class SourceControlDialog : Form
	{
		private readonly CheckedListBox _Files;

		public SourceControlDialog()
		{
			Text = "Check Out Files";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.Manual;
			ShowInTaskbar = false;
			MinimizeBox = false;
			MaximizeBox = false;
			ClientSize = new Size(420, 260);

			Label prompt = new Label();
			prompt.Text = "These files are under source control. Check out the selected files and go on?";
			prompt.SetBounds(8, 8, 404, 32);
			_Files = new CheckedListBox();
			_Files.CheckOnClick = true;
			_Files.SetBounds(8, 44, 404, 132);
			Button checkOut = new Button();
			checkOut.Text = "Check Out";
			checkOut.DialogResult = DialogResult.OK;
			checkOut.SetBounds(236, 226, 84, 26);
			Button cancel = new Button();
			cancel.Text = "Cancel";
			cancel.DialogResult = DialogResult.Cancel;
			cancel.SetBounds(328, 226, 84, 26);
			Controls.AddRange(new Control[] { prompt, _Files, checkOut, cancel });
			AcceptButton = checkOut;
			CancelButton = cancel;
			_Legend = CreateSCCLegend();
		}

		private readonly SCCHintLegend _Legend;

		/// <summary>The legend of the check-out states, drawn at the dialog's bottom left.</summary>
		protected virtual SCCHintLegend CreateSCCLegend()
		{
			return new SCCHintLegend();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (_Legend == null)
				return;
			_Legend.Layout(e.Graphics);
			System.Drawing.Drawing2D.GraphicsState state = e.Graphics.Save();
			e.Graphics.TranslateTransform(8, ClientSize.Height - _Legend.Height - 4);
			_Legend.Render(e.Graphics);
			e.Graphics.Restore(state);
		}

		/// <summary>
		/// Shows the dialog at the screen location for those of the files that can be checked out.
		/// True when there are none, or when the user accepts and the checked ones are checked out
		/// (they come back in needToCheckOut); false when the user declines or the check-out fails.
		/// </summary>
		public bool Activate(Point location, NodeList files, out NodeList needToCheckOut)
		{
			needToCheckOut = new NodeList();
			NodeList checkOutAble = SCCUtils.FilterCheckOutAbleFiles(files);
			if (checkOutAble.Count == 0)
				return true;
			_Files.Items.Clear();
			foreach (SourceFile file in checkOutAble)
				_Files.Items.Add(file.Name, true);
			Location = location;
			if (ShowDialog() != DialogResult.OK)
				return false;
			foreach (int index in _Files.CheckedIndices)
				needToCheckOut.Add(checkOutAble[index]);
			return needToCheckOut.Count == 0 || SCCUtils.CheckOutFiles(needToCheckOut);
		}
	}
}
