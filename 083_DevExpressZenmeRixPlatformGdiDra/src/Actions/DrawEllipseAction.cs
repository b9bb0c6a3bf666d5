/*
 * Draws an ellipse given by a centre and two radii, outlining it with an optional pen and filling
 * it with an optional brush. The private GetBounds(bool) derives the box from the centre and
 * radii. The public override adds the pen thickness to both radii for the reported bounds, while
 * Draw uses the unpadded box for the actual shape.
 */
using System;
using System.Drawing;
using DevExpress.ZenmeRix.Platform.Drawing;
using Color = DevExpress.ZenmeRix.Platform.Drawing.Color;
using Size = DevExpress.ZenmeRix.Platform.Drawing.Size;

namespace DevExpress.ZenmeRix.Platform.Gdi.Drawing.Actions {
	internal class DrawEllipseAction: DrawingAction {
		private ColorProperty _FillColor;
		private ColorProperty _PenColor;
		private DoubleProperty _PenThickness;
		private DoubleProperty _PenOpacity;
		private DoubleProperty _CenterX;
		private DoubleProperty _CenterY;
		private DoubleProperty _RadiusX;
		private DoubleProperty _RadiusY;
		public DrawEllipseAction(ColorProperty fillColor, ColorProperty penColor, DoubleProperty penThickness,
			DoubleProperty centerX, DoubleProperty centerY, DoubleProperty radiusX, DoubleProperty radiusY) {
			_FillColor = fillColor;
			_PenColor = penColor;
			_PenThickness = penThickness;
			_CenterX = centerX;
			_CenterY = centerY;
			_RadiusX = radiusX;
			_RadiusY = radiusY;
		}
		/// <summary>
		/// This overload reuses the seven-argument constructor. Without it, the opacity stays null
		/// and the pen colour's own alpha is kept.
		/// </summary>
		public DrawEllipseAction(ColorProperty fillColor, ColorProperty penColor, DoubleProperty penThickness, DoubleProperty penOpacity,
			DoubleProperty centerX, DoubleProperty centerY, DoubleProperty radiusX, DoubleProperty radiusY)
			: this(fillColor, penColor, penThickness, centerX, centerY, radiusX, radiusY) {
			_PenOpacity = penOpacity;
		}
		public override Rect GetBounds(Size size) {
			return GetBounds(true);
		}
		/// <summary>
		/// Example with centre (50,50), radii 10 and 5, and thickness 2: the padded box is (38,43),
		/// 24 by 14; the unpadded box is (40,45), 20 by 10.
		/// </summary>
		private Rect GetBounds(bool useThinkness) {
			double rx = _RadiusX.Value;
			double ry = _RadiusY.Value;
			if(_PenThickness != null && useThinkness) {
				var thk = _PenThickness.Value;
				rx += thk;
				ry += thk;
			}
			var x = _CenterX.Value - rx;
			var y = _CenterY.Value - ry;
			var w = rx * 2;
			var h = ry * 2;
			return new Rect(x, y, w, h);
		}
		public override void Draw(Graphics g) {
			AntiAlias(g);
			try {
				Pen pen = null;
				var color = Color.Zero;
				// The pen and the brush are each created only when their colour is given, so
				// either the outline or the fill can be left out.
				if(_PenColor != null) {
					color = _PenColor.Value;
					if(_PenOpacity != null)
						color = Color.FromArgb((Int32)(255 * _PenOpacity.Value), color);
					pen = GdiUtils.CreateGdiPen(color);
					if(_PenThickness != null)
						pen.Width = (Single)_PenThickness.Value;
				}
				Brush brush = null;
				if(_FillColor != null)
					brush = GdiUtils.CreateGdiSolidBrush(_FillColor.Value);
				var bounds = GetBounds(false);
				if(pen != null)
					g.DrawEllipse(pen, (Single)bounds.X, (Single)bounds.Y, (Single)bounds.Width, (Single)bounds.Height);
				if(brush != null)
					g.FillEllipse(brush, (Single)bounds.X, (Single)bounds.Y, (Single)bounds.Width, (Single)bounds.Height);
				if(pen != null)
					pen.Dispose();
				if(brush != null)
					brush.Dispose();
			} finally {
				RestoreSmoothingMode(g);
			}
		}
	}
}
