/*
 * Strokes connected cubic Bezier segments with a fixed line width, switching on anti-aliasing and
 * restoring it afterwards. The bounds are the point-derived box enlarged by that width.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using DevExpress.ZenmeRix.Platform.Gdi.Drawing.Shapes;
using DevExpress.ZenmeRix.Platform.Drawing;
using Point = DevExpress.ZenmeRix.Platform.Drawing.Point;
using Size = DevExpress.ZenmeRix.Platform.Drawing.Size;

namespace DevExpress.ZenmeRix.Platform.Gdi.Drawing.Actions {
	internal class DrawBezierLineAction : PointsDrawingAction {
		private ColorProperty _PenColor;
		private Double _LineWidth;

		public DrawBezierLineAction(ColorProperty penColor, IEnumerable<Point> points, Double lineWidth)
			: base(points) {
			_PenColor = penColor;
			_LineWidth = lineWidth;
		}
		public override void Draw(Graphics g) {
			AntiAlias(g);
			try {
				using(var pen = GdiUtils.CreateGdiPen(_PenColor.Value)) {
					// The width is set after creation because the pen is built from the colour
					// alone.
					pen.Width = (Single)_LineWidth;
					System.Drawing.Point[] gdiPoints = GdiUtils.ToGdiPoints(Points);
					// As with AddBeziers, GDI+ expects 3n+1 points here.
					g.DrawBeziers(pen, gdiPoints);
				}
			} finally {
				RestoreSmoothingMode(g);
			}
		}
		public override Rect GetBounds(Size size) {
			var rect = base.GetBounds(size);
			// Enlarging by the line width leaves room for the stroke's width around the box of the
			// points.
			rect.Inflate(_LineWidth, _LineWidth);
			return rect;
		}
	}
}
