/*
 * Code view that, while DrawEllipses is set, paints a bold green "..." over its bottom-right
 * corner after each line's normal foreground.
 */
using System.Drawing;
using DevExpress.CodeRush.UserControls;

namespace CR_CodeIssueUI {
	class HintCodeView : CodeView
	{
		private const string Dots = "...";
		private const int RightCornerWidth = 20;
		private bool _DrawEllipses;

		protected override void PaintLineForeground(Graphics graphics, Rectangle lineRect, int lineIndex)
		{
			base.PaintLineForeground(graphics, lineRect, lineIndex);
			if (DrawEllipses)
			{
				// The box is RightCornerWidth (20) pixels wide and one line tall at the control's
				// bottom-right, whichever line is being painted.
				RectangleF Point = new RectangleF(Width - RightCornerWidth,
					Height - LineHeight, RightCornerWidth, LineHeight);
				graphics.FillRectangle(TextPalette.DefaultBackBrush.GetOpaqueBrush(), Point);
				using (Brush PenBrush = new SolidBrush(Color.Green))
				using (Font TextFont = new Font("Arial", 10f, FontStyle.Bold))
					graphics.DrawString(Dots, TextFont, PenBrush, Point.X, Point.Y + (LineHeight / 4));
			}
		}

		public bool DrawEllipses
		{
			get { return _DrawEllipses; }
			set { _DrawEllipses = value; }
		}
	}
}
