/*
 * Draws a single point with GDI+ by outlining a tiny rectangle, and reports a one-unit square at
 * that point as its bounds.
 */
using System.Drawing;
using DevExpress.ZenmeRix.Platform.Drawing;
using Point = DevExpress.ZenmeRix.Platform.Drawing.Point;
using Size = DevExpress.ZenmeRix.Platform.Drawing.Size;
namespace DevExpress.ZenmeRix.Platform.Gdi.Drawing.Actions {
	class DrawPixelAction : DrawingAction {
		ColorProperty _Color;
		DoubleProperty _Opacity;
		Point _Point;
		public DrawPixelAction(ColorProperty color, Point p) : this(color, null, p) { }
		public DrawPixelAction(ColorProperty color, DoubleProperty opacity, Point p) {
			_Color = color;
			_Opacity = opacity;
			_Point = p;
		}
		public override void Draw(Graphics g) {
			// The object cast makes this a plain reference check that skips any overloaded
			// inequality operator on the color type.
			Pen p = (object)_Color != null ? GdiUtils.CreateGdiPen(_Color, _Opacity, 1) : null;
			using(p) {
				// A 0.1 by 0.1 outline marks only the spot at the point.
				g.DrawRectangle(p, (float)(double)_Point.X, (float)(double)_Point.Y, 0.1f, 0.1f);
			}
		}
		public override Rect GetBounds(Size size) {
			// The size argument is ignored.
			return new Rect(_Point, new Size(1, 1));
		}
	}
}
