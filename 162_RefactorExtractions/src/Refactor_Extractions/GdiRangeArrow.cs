using System.Drawing;
using System.Drawing.Drawing2D;
using DevExpress.CodeRush.Core;

namespace Refactor_Extractions
{
	/// <summary>
	/// A GDI arrow from one rectangle to another (the extract method hint legend draws one beside
	/// each name, in the color the preview gives its arrows): a line between the rectangles'
	/// centers with an arrow cap at the end, and an optional shadow under it.
	/// </summary>
	public class GdiRangeArrow
	{
		const int INT_ShadowOffset = 2;
		const int INT_ShadowAlpha = 64;

		public Color Color { get; set; }
		public Rectangle StartRect { get; set; }
		public Rectangle EndRect { get; set; }

		static PointF Center(Rectangle rect)
		{
			return new PointF(rect.X + rect.Width / 2f, rect.Y + rect.Height / 2f);
		}

		void Paint(Graphics graphics, Color color, float offset)
		{
			if (graphics == null || StartRect.IsEmpty || EndRect.IsEmpty)
				return;
			PointF start = Center(StartRect);
			PointF end = Center(EndRect);
			start.X += offset; start.Y += offset;
			end.X += offset; end.Y += offset;
			float capLength = EndRect.Height / 2f;
			SmoothingMode mode = graphics.SmoothingMode;
			graphics.SmoothingMode = SmoothingMode.AntiAlias;
			try
			{
				using (Pen pen = new Pen(color, 2f))
					graphics.DrawLine(pen, start, end);
				GdiArrowCap cap = new GdiArrowCap(end, start, capLength, 30f);
				using (Brush brush = new SolidBrush(color))
					graphics.FillPath(brush, cap.GraphicsPath);
			}
			finally
			{
				graphics.SmoothingMode = mode;
			}
		}

		public void Paint(Graphics graphics)
		{
			Paint(graphics, Color, 0);
		}

		public void PaintShadow(Graphics graphics)
		{
			Paint(graphics, Color.FromArgb(INT_ShadowAlpha, Color.Black), INT_ShadowOffset);
		}
	}
}
