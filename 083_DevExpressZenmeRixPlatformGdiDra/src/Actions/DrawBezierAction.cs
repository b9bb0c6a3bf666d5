/*
 * Strokes a chain of cubic Bezier segments through the base class's points, using a pen built from
 * colour, opacity and thickness. Anti-aliasing is switched on while drawing, and the previous
 * smoothing mode is restored in a finally block.
 */
using System.Collections.Generic;
using System.Drawing;
using DevExpress.ZenmeRix.Platform.Gdi.Drawing.Shapes;
using DevExpress.ZenmeRix.Platform.Drawing;
using System.Drawing.Drawing2D;
using Point = DevExpress.ZenmeRix.Platform.Drawing.Point;

namespace DevExpress.ZenmeRix.Platform.Gdi.Drawing.Actions {
	internal class DrawBezierAction : PointsDrawingAction {
		private ColorProperty _PenColor;
		private DoubleProperty _PenOpacity;
		private DoubleProperty _PenThickness;
		public DrawBezierAction(ColorProperty penColor, DoubleProperty penOpacity, DoubleProperty penThickness, IEnumerable<Point> points)
			: base(points) {
			_PenColor = penColor;
			_PenOpacity = penOpacity;
			_PenThickness = penThickness;
		}
		public override void Draw(Graphics g) {
			AntiAlias(g);
			try {
				using(var pen = GdiUtils.CreateGdiPen(_PenColor, _PenOpacity, _PenThickness)) {
					var points = GdiUtils.ToGdiPointsF(Points);
					using(GraphicsPath gPath = new GraphicsPath()) {
						// GDI+ requires the point count to be one more than a multiple of three
						// (4, 7, 10 and so on). The first segment takes four points, and each
						// later segment adds three and starts at the previous end point.
						gPath.AddBeziers(points);
						g.DrawPath(pen, gPath);
					}
				}
			} finally {
				RestoreSmoothingMode(g);
			}
		}
	}
}
