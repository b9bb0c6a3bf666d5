/*
 * Draws an arrow polygon and a horizontal line with end ticks around the bound text element.
 * Render first gets the element's geometry. It then builds a strip 22 px high that starts 32 px
 * left of the element, places the arrow at the strip's left edge, centered vertically, and draws
 * the line through the strip's middle.
 */
using System.Windows.Forms;
using DevExpress.ZenmeRix.Platform.Drawing;
using DevExpress.ZenmeRix.Adornments;

namespace DevExpress.CodeRush.PlugInCore
{
	public class TargetPickerTextViewAdornment : VisualObjectAdornment
	{
		private Color _LineColor = Colors.Red;
		private Color _ArrowFillColor;
		private Color _ArrowLineColor;
		internal const int INT_ArrowWidth = 30;
		private int _ArrowHeight = 20;
		private int _ArrowInner = 10;
		private int _Margin = 5;
		private Point[] _ArrowPoints;
		private float _Border = 3;
		private Rect _Bounds;

		public TargetPickerTextViewAdornment(string feature, IElementFrame binding)
			: base(feature, binding)
		{
			_ArrowFillColor = Color.FromArgb(INT_ArrowWidth, Colors.Red);
			_ArrowLineColor = Color.FromArgb(200, Colors.Red);
		}

		private Point GetArrowLocation(Rect rect)
		{
			double x = _Bounds.Left;
			// With a strip of height 22 and top T, y = T + 11 - 10 = T + 1, which centers the 20
			// px arrow.
			double y = rect.Top + rect.Height / 2 - _ArrowHeight / 2d;
			return new Point(x, y);
		}

		private double CalcLineStart(Rect rect)
		{
			// The strip starts 32 px left of the element, so the line starts at element left + 3.
			return rect.X + INT_ArrowWidth + _Margin;
		}

		private double CalcLineWidth(Rect rect)
		{
			// This equals the element width minus 3, so the line ends at the element's right edge.
			return rect.Width - INT_ArrowWidth - _Margin;
		}

		protected void LoadArrowPoints(int width, int height, int inner)
		{
			// The coordinates are local to the arrow. With 30, 20 and 10 the points are (0,0),
			// (30,10), (0,20) and (10,10), a tip on the right with a notch at x = 10.
			_ArrowPoints = new Point[4];
			_ArrowPoints[0] = new Point(0, 0);
			_ArrowPoints[1] = new Point(width, (float)(height / 2d));
			_ArrowPoints[2] = new Point(0, height);
			_ArrowPoints[3] = new Point(inner, (float)(height / 2d));
		}

		protected void DrawArrow(IDrawingSurface g, Point p)
		{
			// This offsets the shared points in place, so LoadArrowPoints must run before each
			// draw, or offsets from earlier renders add up.
			for (int i = 0; i < _ArrowPoints.Length; i++)
				_ArrowPoints[i] = _ArrowPoints[i].Offset(p);
			g.DrawPolygon(_ArrowFillColor, _ArrowLineColor, _ArrowPoints);
		}

		protected void DrawLine(IDrawingSurface g, double start, double length, double border)
		{
			double y = _Bounds.Top + _Bounds.Height / 2;
			Point p1 = new Point(start, y);
			Point p2 = new Point(start + length - 1, y);
			Point p1Border = new Point(start, y - border);
			Point p2Border = new Point(start + length - 1, y + border);
			g.DrawLine(_LineColor, p1, p2);
			// The ticks go up from the start by border and down from the end, not both the same
			// way.
			g.DrawLine(_LineColor, p1Border, p1);
			g.DrawLine(_LineColor, p2Border, p2);
		}

		public override void Render(IDrawingSurface context)
		{
			ElementFrameGeometry geom = CalculateGeometry();
			// This rebuilds the points every render because DrawArrow moved them last time.
			LoadArrowPoints(INT_ArrowWidth, _ArrowHeight, _ArrowInner);
			geom = geom.ToLocation();
			CalculateBounds(geom.Bounds);
			Point arrowLocation = GetArrowLocation(_Bounds);
			DrawArrow(context, arrowLocation);
			double lineStart = CalcLineStart(_Bounds);
			double lineWidth = CalcLineWidth(_Bounds);
			DrawLine(context, lineStart, lineWidth, _Border);
		}

		private void CalculateBounds(Rect rect)
		{
			Point topLeft = rect.TopLeft;
			Point bottomRight = rect.BottomRight;
			//offset to arrow location
			double offsetX = -(TargetPickerTextViewAdornment.INT_ArrowWidth + _Margin) + 3; //3 px border only shouldn't overlap
			// This lifts the top by half the element height. The strip height is fixed at the
			// arrow height plus 2, so the strip does not grow with the element.
			double offsetY = -rect.Height / 2;
			topLeft = topLeft.Offset(offsetX, offsetY);
			// The width is the element width plus 32, because topLeft already moved left.
			Size size = new Size(bottomRight.X - topLeft.X, _ArrowHeight + 2);
			_Bounds = new Rect(topLeft, size);
		}

	}

}
