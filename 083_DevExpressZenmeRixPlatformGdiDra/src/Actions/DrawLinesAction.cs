/*
 * Strokes an open polyline through the base class's points with a pen of the given colour and
 * thickness, under anti-aliasing that a finally block undoes. Bounds come unchanged from the
 * point-based base class.
 */
using System.Collections.Generic;
using System.Drawing;
using DevExpress.ZenmeRix.Platform.Gdi.Drawing.Shapes;
using DevExpress.ZenmeRix.Platform.Drawing;
using Point = DevExpress.ZenmeRix.Platform.Drawing.Point;

namespace DevExpress.ZenmeRix.Platform.Gdi.Drawing.Actions {
	internal class DrawLinesAction : PointsDrawingAction {
		private ColorProperty _Color;
		private DoubleProperty _Thickness;
		public DrawLinesAction(ColorProperty color, DoubleProperty thickness, IEnumerable<Point> points)
			: base(points) {
			_Thickness = thickness;
			_Color = color;
		}
		/// <summary>
		/// A null thickness property means a 1-unit pen.
		/// </summary>
		double GetPenThickness() {
			if(_Thickness != null)
				return _Thickness.Value;
			return 1;
		}
		public override void Draw(Graphics g) {
			AntiAlias(g);
			try {
				// The colour goes to GDI form and back before the pen is built from it.
				var color = GdiUtils.ToGdiColor(_Color.Value);
				var c = GdiUtils.FromGdiColor(color);
				var thk = GetPenThickness();
				using(var pen = GdiUtils.CreateGdiPen(c, thk)) {
					g.DrawLines(pen, GdiUtils.ToGdiPoints(Points));
				}
			} finally {
				RestoreSmoothingMode(g);
			}
		}
	}
}
