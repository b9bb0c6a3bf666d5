// Stand-in for the control suite's tool tip window (DevExpress.ZenmeRix.Controls.Utils.Win), which is not served:
// a borderless top-level window that shows its text at a point without taking the focus. Only the members the code calls.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.ZenmeRix.Controls.Utils.Win
{
	public class ToolTipWindow : Form
	{
		const int Padding_ = 3;
		string _ToolTip = string.Empty;

		public ToolTipWindow()
		{
			FormBorderStyle = FormBorderStyle.None;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			BackColor = SystemColors.Info;
			ForeColor = SystemColors.InfoText;
		}

		protected override bool ShowWithoutActivation
		{
			get { return true; }
		}

		public string ToolTip
		{
			get { return _ToolTip; }
			set { _ToolTip = value ?? string.Empty; Invalidate(); }
		}

		/// <summary>
		/// Shows the text at hintPoint (screen), sized to it; activePoint is where the tip points to.
		/// </summary>
		public void ShowTip(Point hintPoint, Point activePoint)
		{
			Size text = TextRenderer.MeasureText(_ToolTip, Font);
			Size = new Size(text.Width + Padding_ * 2, text.Height + Padding_ * 2);
			Location = hintPoint;
			if (!Visible)
				Show();
			Invalidate();
		}

		public void HideTip()
		{
			Hide();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			TextRenderer.DrawText(e.Graphics, _ToolTip, Font, new Point(Padding_, Padding_), ForeColor);
			ControlPaint.DrawBorder(e.Graphics, ClientRectangle, SystemColors.WindowFrame, ButtonBorderStyle.Solid);
		}
	}
}
