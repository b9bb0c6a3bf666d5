/*
 * Draws an open L-shaped stroke: a line from a start point to CornerPoint and on to an end point,
 * where CornerDirection decides on which sides of the corner the two arms lie and WidthCorner and
 * HeightCorner give their lengths. All four values are dependency properties that re-render on
 * change. DefiningGeometry rebuilds a frozen StreamGeometry on every read, and OnRender wraps the
 * base rendering in pixel-snapping guidelines.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using DevExpress.ZenmeRix.Platform.Drawing;
using DevExpress.ZenmeRix.Platform.Wpf.Drawing;

namespace DevExpress.ZenmeRix.Platform.Wpf {
	using Point = System.Windows.Point;
	using Brush = System.Windows.Media.Brush;

	public sealed class CornerShape : Shape {
		public static readonly DependencyProperty CornerPointProperty = DependencyProperty.Register(
			 "CornerPoint",
			 typeof(Point),
			 typeof(CornerShape), new FrameworkPropertyMetadata(new Point(0, 0), FrameworkPropertyMetadataOptions.AffectsRender));

		public static readonly DependencyProperty HeightCornerProperty = DependencyProperty.Register(
		"HeightLength",
		typeof(double),
		typeof(CornerShape), new FrameworkPropertyMetadata((double)0, FrameworkPropertyMetadataOptions.AffectsRender));

		public static readonly DependencyProperty WidthCornerProperty = DependencyProperty.Register(
		"WidthCorner",
		typeof(double),
		typeof(CornerShape), new FrameworkPropertyMetadata((double)0, FrameworkPropertyMetadataOptions.AffectsRender));

		public static readonly DependencyProperty CornerDirectionProperty = DependencyProperty.Register(
		"CornerDirection",
		typeof(CornerDirection),
		typeof(CornerShape), new FrameworkPropertyMetadata(CornerDirection.None, FrameworkPropertyMetadataOptions.AffectsRender));

		public CornerShape(Point cornerPoint, double width, double height, CornerDirection cornerDirection, Brush stroke, double strokeThickness) {
			CornerPoint = cornerPoint;
			WidthCorner = width;
			HeightCorner = height;
			CornerDirection = cornerDirection;
			Stroke = stroke;
			StrokeThickness = strokeThickness;
		}
		/// <summary>
		/// Square corner: both arms get the same length.
		/// </summary>
		public CornerShape(Point cornerPoint, double sideLength, CornerDirection cornerDirection, Brush stroke, double strokeThickness) :
			this(cornerPoint, sideLength, sideLength, cornerDirection, stroke, strokeThickness) { }

		Geometry GetGeometry() {
			// None is the registered default of CornerDirection, so any read of DefiningGeometry
			// throws until a real direction is set.
			if(CornerDirection == CornerDirection.None) throw new System.InvalidOperationException();
			StreamGeometry geometry = new StreamGeometry();
			geometry.FillRule = FillRule.EvenOdd;

			using(StreamGeometryContext ctx = geometry.Open()) {
				// The figure is filled but not closed, so only the two arms are stroked; a Fill,
				// if set, would cover the triangle between the three points.
				ctx.BeginFigure(GetStartPoint(), true, false);
				ctx.LineTo(CornerPoint, true, true);
				ctx.LineTo(GetEndPoint(), true, true);
			}

			// The using block above has closed the context, which commits the figure, before the
			// geometry is frozen.
			geometry.Freeze();
			return geometry;
		}
		/// <summary>
		/// Far end of the first arm: LeftBottom goes down by the height, LeftTop and RightBottom go
		/// left by the width, RightTop goes right by it; for LeftTop at (10,10) with width 5 the
		/// start is (5,10). None falls through to (0,0).
		/// </summary>
		Point GetStartPoint() {
			CornerDirection direction = CornerDirection;
			double height = HeightCorner;
			double width = WidthCorner;
			double x = CornerPoint.X;
			double y = CornerPoint.Y;
			if(direction == CornerDirection.LeftBottom)
				return new Point(x, y + height);
			if(direction == CornerDirection.LeftTop || direction == CornerDirection.RightBottom)
				return new Point(x - width, y);
			if(direction == CornerDirection.RightTop)
				return new Point(x + width, y);
			return new Point();
		}
		/// <summary>
		/// Far end of the second arm: LeftBottom goes right by the width, LeftTop down by the
		/// height, RightBottom and RightTop up by it; continuing the LeftTop example with height 5,
		/// the end is (10,15).
		/// </summary>
		Point GetEndPoint() {
			CornerDirection direction = CornerDirection;
			double height = HeightCorner;
			double width = WidthCorner;
			double x = CornerPoint.X;
			double y = CornerPoint.Y;
			if(direction == CornerDirection.LeftBottom)
				return new Point(x + width, y);
			if(direction == CornerDirection.LeftTop)
				return new Point(x, y + height);
			if(direction == CornerDirection.RightBottom || direction == CornerDirection.RightTop)
				return new Point(x, y - height);
			return new Point();
		}
		protected override void OnRender(DrawingContext drawingContext) {
			// Guidelines sit half a stroke width past the start and corner coordinates so the
			// stroke edges snap to device pixels instead of blurring across two; the end point
			// gets no guideline.
			double halfStrokeThickness = StrokeThickness / 2.0;
			GuidelineSet gls = null;
			gls = new GuidelineSet();
			Point start = GetStartPoint();
			Point end = CornerPoint;
			gls.GuidelinesX.Add(start.X + halfStrokeThickness);
			gls.GuidelinesX.Add(end.X + halfStrokeThickness);
			gls.GuidelinesY.Add(start.Y + halfStrokeThickness);
			gls.GuidelinesY.Add(end.Y + halfStrokeThickness);
			drawingContext.PushGuidelineSet(gls);
			// The base class renders DefiningGeometry with Stroke inside the pushed guidelines,
			// and Pop then removes them again.
			base.OnRender(drawingContext);
			if(gls != null)
				drawingContext.Pop();
		}
		protected override Geometry DefiningGeometry {
			get { return GetGeometry(); }
		}

		public Point CornerPoint {
			get { return (Point)GetValue(CornerPointProperty); }
			set { SetValue(CornerPointProperty, value); }
		}
		public double WidthCorner {
			get { return (double)GetValue(WidthCornerProperty); }
			set { SetValue(WidthCornerProperty, value); }
		}
		public double HeightCorner {
			get { return (double)GetValue(HeightCornerProperty); }
			set { SetValue(HeightCornerProperty, value); }
		}
		public CornerDirection CornerDirection {
			get { return (CornerDirection)GetValue(CornerDirectionProperty); }
			set { SetValue(CornerDirectionProperty, value); }
		}
	}
}
