using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using DevExpress.CodeRush.Win32;

namespace DevExpress.CodeRush.PlugInCore {
	/// <summary>
	/// An arrow drawn straight on a window (the flow break page's preview): it flies from the start point to the
	/// end point at PixelsPerSecond, its tip ahead, filled with FillColor and outlined with BorderColor at their
	/// opacities (0 to 255).
	/// </summary>
	public class GdiAnimatedArrow : GdiMovingAnimation {
		const float FLOAT_SideLength = 14f;
		Color _FillColor = Color.SteelBlue;
		Color _BorderColor = Color.Black;
		int _FillOpacity = 128;
		int _BorderOpacity = 128;
		double _PixelsPerSecond = 200;
		PointF _StartPoint;
		PointF _EndPoint;

		public GdiAnimatedArrow(IContainer container)
			: base(container) {
		}
		public GdiAnimatedArrow() {
		}

		/// <summary>
		/// Flies the arrow over the window from the start point to the end point (client coordinates); the time it
		/// takes follows from their distance and PixelsPerSecond.
		/// </summary>
		public void Start(IntPtr handle, PointF startPoint, PointF endPoint) {
			_StartPoint = startPoint;
			_EndPoint = endPoint;
			double distance = Math.Sqrt(Sqr(endPoint.X - startPoint.X) + Sqr(endPoint.Y - startPoint.Y));
			Duration = _PixelsPerSecond > 0 ? (int)(distance * 1000 / _PixelsPerSecond) : 0;
			Start((HWND)handle, GetClientRectangle(handle));
		}
		static double Sqr(double value) {
			return value * value;
		}
		static Rectangle GetClientRectangle(IntPtr handle) {
			System.Windows.Forms.Control control = System.Windows.Forms.Control.FromHandle(handle);
			return control != null ? control.ClientRectangle : Rectangle.Empty;
		}

		/// <summary>The arrow where the time gone puts it: its tip on the line from the start to the end point.</summary>
		protected PointF CurrentPoint {
			get {
				float percent = AccomplishedPercent;
				return new PointF(_StartPoint.X + (_EndPoint.X - _StartPoint.X) * percent, _StartPoint.Y + (_EndPoint.Y - _StartPoint.Y) * percent);
			}
		}
		/// <summary>
		/// The triangle of the arrow with its tip at the point, pointing from the start to the end point (frame
		/// coordinates).
		/// </summary>
		PointF[] GetArrowPoints(PointF tip) {
			double angle = Math.Atan2(_EndPoint.Y - _StartPoint.Y, _EndPoint.X - _StartPoint.X);
			double back = angle + Math.PI;
			const double spread = Math.PI / 6;
			float x = tip.X - TargetFrameX;
			float y = tip.Y - TargetFrameY;
			return new PointF[] {
				new PointF(x, y),
				new PointF(x + (float)(Math.Cos(back - spread) * FLOAT_SideLength), y + (float)(Math.Sin(back - spread) * FLOAT_SideLength)),
				new PointF(x + (float)(Math.Cos(back + spread) * FLOAT_SideLength), y + (float)(Math.Sin(back + spread) * FLOAT_SideLength))
			};
		}
		/// <summary>
		/// Draws the arrow where it now is, after the last one is erased; false when it lies wholly outside the frame.
		/// </summary>
		protected override bool OnDrawCell(Graphics graphics) {
			base.OnDrawCell(graphics);
			PointF[] points = GetArrowPoints(CurrentPoint);
			graphics.SmoothingMode = SmoothingMode.AntiAlias;
			using (Brush brush = new SolidBrush(Color.FromArgb(ClampOpacity(_FillOpacity), _FillColor)))
				graphics.FillPolygon(brush, points);
			using (Pen pen = new Pen(Color.FromArgb(ClampOpacity(_BorderOpacity), _BorderColor)))
				graphics.DrawPolygon(pen, points);
			float left = Math.Min(points[0].X, Math.Min(points[1].X, points[2].X));
			float top = Math.Min(points[0].Y, Math.Min(points[1].Y, points[2].Y));
			float right = Math.Max(points[0].X, Math.Max(points[1].X, points[2].X));
			float bottom = Math.Max(points[0].Y, Math.Max(points[1].Y, points[2].Y));
			Rectangle drawn = Rectangle.FromLTRB((int)Math.Floor(left) - 2, (int)Math.Floor(top) - 2, (int)Math.Ceiling(right) + 2, (int)Math.Ceiling(bottom) + 2);
			_LastDrawingArea = Rectangle.Intersect(drawn, FrameBounds);
			return !_LastDrawingArea.IsEmpty;
		}
		static int ClampOpacity(int opacity) {
			return Math.Max(0, Math.Min(255, opacity));
		}

		public Color FillColor {
			get { return _FillColor; }
			set { _FillColor = value; }
		}
		public Color BorderColor {
			get { return _BorderColor; }
			set { _BorderColor = value; }
		}
		/// <summary>The fill's opacity, 0 (none) to 255 (opaque).</summary>
		[DefaultValue(128)]
		public int FillOpacity {
			get { return _FillOpacity; }
			set { _FillOpacity = value; }
		}
		/// <summary>The outline's opacity, 0 (none) to 255 (opaque).</summary>
		[DefaultValue(128)]
		public int BorderOpacity {
			get { return _BorderOpacity; }
			set { _BorderOpacity = value; }
		}
		[DefaultValue(200.0)]
		public double PixelsPerSecond {
			get { return _PixelsPerSecond; }
			set { _PixelsPerSecond = value; }
		}
	}
}
