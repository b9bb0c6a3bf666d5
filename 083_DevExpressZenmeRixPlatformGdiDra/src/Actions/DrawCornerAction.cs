/*
 * Draws an L-shaped corner mark: two lines that meet at a corner point, with the direction
 * choosing which way the arms run. GetCornerPoints turns the corner, width and height into a
 * three-point polyline for Draw. GetBounds computes a box for the same shape, padded by the pen
 * thickness. The single-length constructor makes a square corner by passing the side length as
 * both width and height.
 */
using System;
using System.Drawing;
using DevExpress.ZenmeRix.Platform.Drawing;
using Color = DevExpress.ZenmeRix.Platform.Drawing.Color;
using Point = System.Drawing.Point;
using Size = DevExpress.ZenmeRix.Platform.Drawing.Size;

namespace DevExpress.ZenmeRix.Platform.Gdi.Drawing.Actions {
	internal class DrawCornerAction: DrawingAction {
		private CornerDirection _Direction;
		private ColorProperty _PenColor;
		private DoubleProperty _PenThickness;
		private DoubleProperty _PenOpacity;
		private DoubleProperty _Width;
		private DoubleProperty _Height;
		private PointProperty _CornerPoint;

		public DrawCornerAction(
			CornerDirection direction,
			ColorProperty penColor, DoubleProperty penThickness, DoubleProperty penOpacity,
			DoubleProperty sideLength, PointProperty cornerPoint)
			: this(direction, penColor, penThickness, penOpacity, sideLength, sideLength, cornerPoint) {
		}
		public DrawCornerAction(
			CornerDirection direction,
			ColorProperty penColor, DoubleProperty penThickness, DoubleProperty penOpacity,
			DoubleProperty width, DoubleProperty height,
			PointProperty cornerPoint) {
				_Direction = direction;
				_PenColor = penColor;
				_PenThickness = penThickness;
				_PenOpacity = penOpacity;
				_Width = width;
				_Height = height;
				_CornerPoint = cornerPoint;
		}
		/// <summary>
		/// Example for Left with corner (10,20), width 30, height 40 and thickness 2: the box
		/// starts at (8,18) and is 32 by 42. A missing corner point or width gives an empty
		/// rectangle, and the thickness defaults to 1.
		/// </summary>
		public override Rect GetBounds(Size size) {
			if(_CornerPoint == null || _Width == null)
				return Rect.Empty;
			else {
				var x = _CornerPoint.X;
				var y = _CornerPoint.Y;
				var thk = 1.0;
				if(_PenThickness != null)
					thk = _PenThickness.Value;
				var w = _Width.Value;
				var h = _Height.Value;
				var sw = w + thk;
				var sh = h + thk;
				if(_Direction == CornerDirection.Left)
					return new Rect(x - thk, y - thk, sw, sh);
				else if(_Direction == CornerDirection.Up)
					return new Rect(x - w, y - thk, sw, sh);
				else if(_Direction == CornerDirection.Right)
					return new Rect(x - w, y - h, sw, sh);
				else if(_Direction == CornerDirection.Down)
					return new Rect(x - thk, y - h, sw, sh);
				// A direction other than the four handled falls through to an empty rectangle.
				return Rect.Empty;
			}
		}
		public override void Draw(Graphics g) {
			AntiAlias(g);
			try {
				// A pen exists only when a colour is given. Without one, nothing is drawn, but the
				// finally block still restores smoothing.
				Pen pen = null;
				var color = Color.Zero;
				if(_PenColor != null) {
					color = _PenColor.Value;
					if(_PenOpacity != null)
						color = Color.FromArgb((Int32)(255 * _PenOpacity.Value), color);
					pen = GdiUtils.CreateGdiPen(color);
					if(_PenThickness != null)
						pen.Width = (Int32)_PenThickness.Value;
				}
				if(pen == null)
					return;
				using(pen) {
					var points = GetCornerPoints();
					g.DrawLines(pen, points);
				}
			} finally {
				RestoreSmoothingMode(g);
			}
		}
		Point[] GetCornerPoints() {
			if(_CornerPoint == null || _Width == null)
				return null;
			else {
				var x = (Int32)_CornerPoint.X;
				var y = (Int32)_CornerPoint.Y;
				var w = (Int32)_Width.Value;
				var h = (Int32)_Height.Value;
				// Left with corner (10,20), width 30 and height 40 yields (10,60), (10,20),
				// (40,20). The vertical arm runs down from the corner and the horizontal arm runs
				// right.
				if(_Direction == CornerDirection.Left) {
					return new Point[] { 
						new Point(x, y + h),
						new Point(x, y),
						new Point(x + w, y)
					};
				} else if(_Direction == CornerDirection.Up) {
					return new Point[] { 
						new Point(x - w, y),
						new Point(x, y),
						new Point(x, y + h)
					};
				} else if(_Direction == CornerDirection.Right) {
					return new Point[] { 
						new Point(x, y - h),
						new Point(x, y),
						new Point(x - w, y)
					};
				} else if(_Direction == CornerDirection.Down) {
					return new Point[] { 
						new Point(x + w, y),
						new Point(x, y),
						new Point(x, y - h)
					};
				}
				return null;
			}
		}
	}
}
