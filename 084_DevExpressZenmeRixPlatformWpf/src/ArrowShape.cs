/*
 * Builds an arrow-shaped WPF Shape from four path figures placed rightward along SpikePoint's Y: a
 * spike, two pointer elements and a closing triangle, each made by WpfShapeHelper. The constructor
 * fixes size, brushes and rotation once, while DefiningGeometry rebuilds a frozen geometry from
 * the current SpikePoint on every read.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using DevExpress.ZenmeRix.Platform.Drawing;
using DevExpress.ZenmeRix.Platform.Wpf.Drawing;
using DevExpress.ZenmeRix.Platform.Wpf.Shapes;
namespace DevExpress.ZenmeRix.Platform.Wpf {
	using Point = System.Windows.Point;
	using Color = System.Windows.Media.Color;
	using Brush = System.Windows.Media.Brush;

	public sealed class ArrowShape : Shape {
		public static readonly DependencyProperty SpikePointProperty = DependencyProperty.Register(
			"SpikePoint",
			typeof(Point),
			typeof(ArrowShape), new FrameworkPropertyMetadata(new Point(0, 0), FrameworkPropertyMetadataOptions.AffectsRender));

		/// <summary>
		/// A plain field set only by the constructor, so changing it never triggers a re-render.
		/// </summary>
		double _SideLength = 12;
		double _Angle = 0;

		public ArrowShape(Point spikePoint, double sideLength, Color fillColor, Color borderColor,
			double fillColorOpacity, double borderColorOpacity, double angle) {
			SpikePoint = spikePoint;
			_SideLength = sideLength;
			_Angle = angle;
			Fill = GetBrush(fillColor, fillColorOpacity);
			Stroke = GetBrush(borderColor, borderColorOpacity);
			// The angle is in degrees around SpikePoint as it is at construction; later SpikePoint
			// changes move the geometry but not this pivot.
			RenderTransform = new RotateTransform(_Angle, SpikePoint.X, SpikePoint.Y);
		}
		Brush GetBrush(Color color, double opacity) {
			color = WpfShapeHelper.SetOpacity(opacity, color);
			// Left-to-right gradient from the given opacity to a quarter of it, so an opacity of
			// 0.8 passes 0.2 to the right-hand stop.
			LinearGradientBrush brush = new LinearGradientBrush {
				GradientStops ={
				new GradientStop (color, 0),
				new GradientStop(WpfShapeHelper.SetOpacity(opacity / 4, color), 1)},
				StartPoint = new Point(0, 1),
				EndPoint = new Point(1, 1)
			};
			return brush;
		}
		void InternalDrawGeometry(PathGeometry context) {
			PathFigure spikeFigure = WpfShapeHelper.CreateSpikeFigure(SpikePoint, (float)_SideLength);
			context.Figures.Add(spikeFigure);
			// With side 12 each element is 8 wide, which places the pointers at SpikePoint.X + 20
			// and + 28 and the triangle at + 36.
			double elWidth = _SideLength * 2 / 3;
			Point starAngleFirstElementPoint = new Point(SpikePoint.X + _SideLength + elWidth, SpikePoint.Y);
			PathFigure starAngleFirstElement = WpfShapeHelper.CreatePointerFigure(starAngleFirstElementPoint, (float)elWidth);
			context.Figures.Add(starAngleFirstElement);
			starAngleFirstElementPoint = new Point(starAngleFirstElementPoint.X + elWidth, SpikePoint.Y);
			starAngleFirstElement = WpfShapeHelper.CreatePointerFigure(starAngleFirstElementPoint, (float)elWidth);
			context.Figures.Add(starAngleFirstElement);
			starAngleFirstElementPoint = new Point(starAngleFirstElementPoint.X + elWidth, SpikePoint.Y);
			PathFigure figure = WpfShapeHelper.CreateArrowTriangleFigure(starAngleFirstElementPoint, (float)elWidth);
			context.Figures.Add(figure);
		}
		protected override Geometry DefiningGeometry {
			get {
				PathGeometry geometry = new PathGeometry();
				// Where figures overlap an even number of times, EvenOdd leaves the area unfilled.
				geometry.FillRule = FillRule.EvenOdd;
				InternalDrawGeometry(geometry);
				geometry.Freeze();
				return geometry;
			}
		}
		public Point SpikePoint {
			get { return (Point)GetValue(SpikePointProperty); }
			set { SetValue(SpikePointProperty, value); }
		}
	}
}
