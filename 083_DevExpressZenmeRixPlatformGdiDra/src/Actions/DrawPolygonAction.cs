/*
 * Outlines a closed polygon through the base points, joining the last point back to the first,
 * with a pen of the given colour and thickness. The reported bounds are the point box enlarged by
 * that thickness.
 */
using System.Collections.Generic;
using DevExpress.ZenmeRix.Platform.Drawing;
using System.Drawing;
using Point = DevExpress.ZenmeRix.Platform.Drawing.Point;
using Size = DevExpress.ZenmeRix.Platform.Drawing.Size;

namespace DevExpress.ZenmeRix.Platform.Gdi.Drawing.Actions {
	internal class DrawPolygonAction : PointsDrawingAction {
		private ColorProperty _PenColor;
		/// <summary>
		/// This starts at 1 through an implicit conversion, so the two-argument constructor gets a
		/// 1-unit pen. The three-argument constructor replaces it, possibly with null.
		/// </summary>
		private DoubleProperty _Thickness = 1;
		public DrawPolygonAction(ColorProperty penColor, IEnumerable<Point> points)
			: base(points) {
			_PenColor = penColor;
		}
		public DrawPolygonAction(ColorProperty penColor, DoubleProperty thickness, IEnumerable<Point> points)
			: this(penColor, points) {
			_Thickness = thickness;
		}
		public override Rect GetBounds(Size size) {
			var bounds = base.GetBounds(size);
			var thk = _Thickness != null ? _Thickness.Value : 1;
			// Enlarging by the thickness in both directions leaves room for the outline around the
			// point box.
			bounds.Inflate(thk, thk);
			return bounds;
		}
		public override void Draw(Graphics g) {
			// The thickness falls back to 1 when null, as in GetBounds. No
			// smoothing is applied to this shape.
			var thk = _Thickness != null ? _Thickness.Value : 1;
			using(var pen = GdiUtils.CreateGdiPen(_PenColor.Value, thk)) {
				var gdiPoints = GdiUtils.ToGdiPointsF(Points);
				g.DrawPolygon(pen, gdiPoints);
			}
		}
	}
}
