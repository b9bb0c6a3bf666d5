using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace DevExpress.CodeRush.WPFUserControls {
	/// <summary>Which side of its target a note hint shows on; its arrow points back at the target.</summary>
	public enum NoteHintPosition {
		Top,
		Bottom
	}

	/// <summary>
	/// A callout shown beside a target element: a borderless window whose body (filled with Fill) carries
	/// an arrow pointing at the target, at ArrowOffsetRatio of the hint's width, and shows the content
	/// it is given.
	/// </summary>
	public class NoteHint : Window {
		const double ArrowSize = 8;
		const double Padding = 6;
		readonly Path _Callout = new Path();
		readonly ContentPresenter _Presenter = new ContentPresenter();

		public NoteHint() {
			WindowStyle = WindowStyle.None;
			AllowsTransparency = true;
			Background = Brushes.Transparent;
			ShowInTaskbar = false;
			ShowActivated = false;
			Topmost = true;
			SizeToContent = SizeToContent.WidthAndHeight;
			ArrowOffsetRatio = 0.5;
			_Callout.Stroke = Brushes.Gray;
			_Callout.StrokeThickness = 1;
			Grid grid = new Grid();
			grid.Children.Add(_Callout);
			grid.Children.Add(_Presenter);
			Content = grid;
			SizeChanged += delegate { UpdateCallout(); };
		}

		public Brush Fill {
			get { return _Callout.Fill; }
			set { _Callout.Fill = value; }
		}
		public FrameworkElement Target { get; set; }
		public NoteHintPosition HintPosition { get; set; }
		/// <summary>Where the arrow stands along the hint's width: 0 at its left edge, 1 at its right.</summary>
		public double ArrowOffsetRatio { get; set; }

		/// <summary>
		/// Shows the content in the hint, placed on the HintPosition side of the target with its arrow
		/// over the target's middle.
		/// </summary>
		public void ShowAtTarget(object content) {
			bool top = HintPosition == NoteHintPosition.Top;
			_Presenter.Margin = new Thickness(Padding, Padding + (top ? 0 : ArrowSize), Padding, Padding + (top ? ArrowSize : 0));
			_Presenter.Content = content;
			Show();
			UpdateLayout();
			if (Target == null)
				return;
			Point origin = Target.PointToScreen(new Point(0, 0));
			PresentationSource source = PresentationSource.FromVisual(Target);
			if (source != null && source.CompositionTarget != null)
				origin = source.CompositionTarget.TransformFromDevice.Transform(origin);
			Left = origin.X + Target.ActualWidth / 2 - ActualWidth * ArrowOffsetRatio;
			Top = top ? origin.Y - ActualHeight : origin.Y + Target.ActualHeight;
		}

		void UpdateCallout() {
			double width = ActualWidth;
			double height = ActualHeight;
			if (width <= 0 || height <= ArrowSize)
				return;
			bool top = HintPosition == NoteHintPosition.Top;
			double bodyTop = top ? 0 : ArrowSize;
			double bodyBottom = top ? height - ArrowSize : height;
			double arrowX = System.Math.Max(ArrowSize, System.Math.Min(width - ArrowSize, width * ArrowOffsetRatio));
			PathFigure figure = new PathFigure { StartPoint = new Point(0, bodyTop), IsClosed = true };
			if (!top) {
				figure.Segments.Add(new LineSegment(new Point(arrowX - ArrowSize, bodyTop), true));
				figure.Segments.Add(new LineSegment(new Point(arrowX, 0), true));
				figure.Segments.Add(new LineSegment(new Point(arrowX + ArrowSize, bodyTop), true));
			}
			figure.Segments.Add(new LineSegment(new Point(width, bodyTop), true));
			figure.Segments.Add(new LineSegment(new Point(width, bodyBottom), true));
			if (top) {
				figure.Segments.Add(new LineSegment(new Point(arrowX + ArrowSize, bodyBottom), true));
				figure.Segments.Add(new LineSegment(new Point(arrowX, height), true));
				figure.Segments.Add(new LineSegment(new Point(arrowX - ArrowSize, bodyBottom), true));
			}
			figure.Segments.Add(new LineSegment(new Point(0, bodyBottom), true));
			PathGeometry geometry = new PathGeometry();
			geometry.Figures.Add(figure);
			_Callout.Data = geometry;
		}
	}
}
