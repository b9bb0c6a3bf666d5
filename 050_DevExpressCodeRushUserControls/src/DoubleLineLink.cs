using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace DevExpress.CodeRush.UserControls
{
	/// <summary>
	/// A label drawn as a link: underlined in LinkColor, and in SelectedForeColor with a second
	/// underline while it is selected (the mouse is over its text). Clicking it raises Click.
	/// </summary>
	public class DoubleLineLink : LabelControl
	{
		Color _LinkColor = Color.FromArgb(131, 133, 235);
		Color _SelectedForeColor = Color.FromArgb(55, 55, 241);
		bool _Selected;

		public DoubleLineLink()
		{
			Cursor = Cursors.Hand;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			ForeColor = Selected ? SelectedForeColor : LinkColor;
			base.OnPaint(e);
			using (Pen pen = new Pen(ForeColor))
			{
				Rectangle text = ViewInfo.TextRect;
				int y = text.Bottom - 2;
				e.Graphics.DrawLine(pen, text.Left, y, text.Right, y);
				if (Selected)
					e.Graphics.DrawLine(pen, text.Left, y + 2, text.Right, y + 2);
			}
		}
		protected override void OnMouseMove(MouseEventArgs e)
		{
			Selected = ViewInfo.TextRect.Contains(e.Location);
			base.OnMouseMove(e);
		}
		protected override void OnMouseLeave(EventArgs e)
		{
			Selected = false;
			base.OnMouseLeave(e);
		}

		public Color LinkColor
		{
			get { return _LinkColor; }
			set { _LinkColor = value; Invalidate(); }
		}
		public Color SelectedForeColor
		{
			get { return _SelectedForeColor; }
			set { _SelectedForeColor = value; Invalidate(); }
		}
		public bool Selected
		{
			get { return _Selected; }
			set
			{
				if (_Selected == value)
					return;
				_Selected = value;
				Invalidate();
			}
		}
	}
}
