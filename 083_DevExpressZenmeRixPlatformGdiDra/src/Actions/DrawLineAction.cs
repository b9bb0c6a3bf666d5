/*
 * Draws one straight segment between two fixed points, with optional opacity, thickness and dash
 * style. The shorter constructors chain down to the full one, defaulting to no opacity change,
 * thickness 1 and a solid line.
 */
using System;
using System.Linq;
using System.Drawing;
using DevExpress.ZenmeRix.Platform.Drawing;
using Color = System.Drawing.Color;
using Point = DevExpress.ZenmeRix.Platform.Drawing.Point;
using Size = DevExpress.ZenmeRix.Platform.Drawing.Size;

namespace DevExpress.ZenmeRix.Platform.Gdi.Drawing.Actions {
	internal class DrawLineAction: DrawingAction {
		private ColorProperty _Color;
		private DoubleProperty _Opacity;
		private DoubleProperty _Thickness;
		private LineStyle _LineStyle = LineStyle.Solid;
		private Point _Start;
		private Point _End;
		public DrawLineAction(ColorProperty color, Point start, Point end)
			: this(color, null, start, end) {
			
		}
		public DrawLineAction(ColorProperty color, DoubleProperty opacity, Point start, Point end)
			: this(color, opacity, null, start, end) {
		}
		public DrawLineAction(ColorProperty color, DoubleProperty opacity, DoubleProperty thickness, Point start, Point end)
			: this(color, opacity, thickness, start, end, LineStyle.Solid) {
		}

		public DrawLineAction(ColorProperty color, DoubleProperty opacity, DoubleProperty thickness, Point start, Point end, LineStyle lineStyle) {
			_Thickness = thickness;
			_Opacity = opacity;
			_Color = color;
			_Start = start;
			_End = end;
			_LineStyle = lineStyle;
		}
		/// <summary>
		/// A null thickness property falls back to 1. Draw and GetBounds both use this value.
		/// </summary>
		double GetPenThickness() {
			if(_Thickness != null)
				return _Thickness.Value;
			return 1;
		}
		public override void Draw(Graphics g) {
			// Anti-aliasing is restored in the finally block even if building the pen or drawing
			// throws.
			AntiAlias(g);
			try {
				// The colour is converted to GDI form so its alpha can be replaced, then converted
				// back to the platform type that CreateGdiPen takes.
				var color = GdiUtils.ToGdiColor(_Color.Value);
				if(_Opacity != null)
					color = Color.FromArgb((Int32)(255 * _Opacity.Value), color);
				var c = GdiUtils.FromGdiColor(color);
				var thk = GetPenThickness();
				using(var pen = GdiUtils.CreateGdiPen(c, thk, _LineStyle)) {
					g.DrawLine(pen, GdiUtils.ToGdiPointF(_Start), GdiUtils.ToGdiPointF(_End));
				}
			} finally {
				RestoreSmoothingMode(g);
			}
		}
		public override Rect GetBounds(Size size) {
			return new Rect(
				Math.Min(_Start.X, _End.X),
				Math.Min(_Start.Y, _End.Y),
				(Math.Abs(_Start.X - _End.X) + 1) * GetPenThickness(),
				(Math.Abs(_Start.Y - _End.Y) + 1) * GetPenThickness()
			);
		}
	}
}
