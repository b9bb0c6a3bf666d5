/*
 * Highlights a block with a polygon whose fill, outline and corner selection bars pulse in
 * opacity. The constructor registers three color properties from one base color. Each RedrawFrame
 * call moves a shared alpha counter up to a peak and back down, rewrites all three colors from it,
 * and returns false once the fade ends. Render rebuilds the polygon from the bound frame geometry
 * on every call. It adds start and end bars only when the start and end rectangles have different
 * tops, IsSimpleBars is off and DrawSelectionBars is on.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.Core.Adornments.Bindings;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace DevExpress.CodeRush.PlugInCore.Adornments
{
	public class BlockHighlighterAdornment : AnimatedAdornment
	{
		/// <summary>
		/// Fill alpha comes from ColorOpacity, while border and selection bars share BorderOpacity;
		/// RedrawFrame later replaces all three alphas from the animation counter.
		/// </summary>
		public BlockHighlighterAdornment(string feature, IElementFrame binding, Color color, BlockHighlighterDrawing blockHighlighterDrawing) : base(feature, binding)
		{
			_BlockHighlighterDrawing = blockHighlighterDrawing;
			var newColor = SetOpacity(blockHighlighterDrawing.ColorOpacity, color);
			_Color = RegisterProperty(_ColorName, new ColorProperty(newColor)) as ColorProperty;

			var newBorderColor = SetOpacity(blockHighlighterDrawing.BorderOpacity, color);
			_BorderColor = RegisterProperty(_BorderColorName, new ColorProperty(newBorderColor)) as ColorProperty;
			_SelectionBarsColor = RegisterProperty(_SelectionBarsColorName, new ColorProperty(newBorderColor)) as ColorProperty;
		}

		/// <summary>
		/// Maps opacity in 0..1 to an alpha byte with truncation, so 0.5 gives 127, keeping
		/// baseColor's RGB.
		/// </summary>
		public static Color SetOpacity(double opacity, Color baseColor)
		{
			return Color.FromArgb((int)(255d * opacity), baseColor);
		}

		/// <summary>
		/// When ChangeColor reports the fade is over, the colors from the previous frame are left
		/// in place. Otherwise only alpha changes, with RGB read from the current fill color: with
		/// _AChannel at 20 the fill alpha is 20, the border 32 and the bars 130.
		/// </summary>
		public override bool RedrawFrame()
		{
			if (!ChangeColor())
			{
				return false;
			}

			_Color.Value = Color.FromArgb(_AChannel, Color);
			_BorderColor.Value = Color.FromArgb(GetAChannel(1.6), Color);
			_SelectionBarsColor.Value = Color.FromArgb(GetAChannel(6.5), Color);
			return true;
		}

		/// <summary>
		/// Scales the counter by k and caps it at the same multiple of the peak, so the border (k
		/// 1.6) stays at or below 56 and the bars (k 6.5) at or below 227.
		/// </summary>
		private int GetAChannel(double k)
		{
			var aChannel = (int)(_AChannel * k);
			var max = GetMax(k);
			if (aChannel > max)
			{
				return max;
			}
			return aChannel;
		}

		private int GetMax(double k)
		{
			var max = (int)(_MaxAChannel * k);
			if (max > 255)
			{
				return 255;
			}
			return max;
		}

		/// <summary>
		/// With Distance 70, 24 frames and StepFactor 1, Step is about 2.92, truncated to 2. The
		/// counter goes 10, 12 … 36, then 34, 32 … 2, 0, and the call that reaches 0 returns false.
		/// _WasPeak is never cleared, so after the peak the counter only falls.
		/// </summary>
		private bool ChangeColor()
		{
			if (_AChannel >= _MaxAChannel)
			{
				_WasPeak = true;
			}

			var step = (int) Step;

			if (_WasPeak)
			{
				_AChannel -= step;

				if (_AChannel < step || _AChannel < 0)
				{
					return false;
				}
			}
			else
			{
				_AChannel += step;
			}

			return true;
		}

		/// <summary>
		/// One full rise and fall of the counter, twice the peak; the base class divides it by the
		/// frame count to get Step.
		/// </summary>
		protected override double Distance
		{
			get
			{
				return _MaxAChannel * 2;
			}
		}

		public override void Render(IDrawingSurface context)
		{
			DrawSelectedArea(context);
			DrawSelectionBarsIfNeeded(context);
		}

		private void DrawSelectedArea(IDrawingSurface context)
		{
			var points = GetPoints();
			var fillColor = GetFillColor();

			// A simple rect gets no separate bars, so its outline uses the selection-bar color and
			// thickness; otherwise the border color and the overload without a thickness are used.
			if (IsSimpleRect())
			{
				context.DrawPolygon(fillColor, GetOutlineColor(_SelectionBarsColor), _BlockHighlighterDrawing.SelectionBarThickness, points);
				return;
			}

			context.DrawPolygon(fillColor, GetOutlineColor(_BorderColor), points);
		}

		private ColorProperty GetFillColor()
		{
			// Returns null instead of a color when FillRange is off; GetOutlineColor does the same
			// for OutlineRange.
			if (!_BlockHighlighterDrawing.FillRange)
			{
				return null;
			}

			return _Color;
		}

		private ColorProperty GetOutlineColor(ColorProperty outlineColor)
		{
			if (!_BlockHighlighterDrawing.OutlineRange)
			{
				return null;
			}
			return outlineColor;
		}

		private void DrawSelectionBarsIfNeeded(IDrawingSurface context)
		{
			if (IsSimpleRect() || !_BlockHighlighterDrawing.DrawSelectionBars)
			{
				return;

			}

			// The end bar sits at x EndOffset on the end rectangle's bottom edge and opens
			// bottom-right; the start bar sits on the start rectangle's top edge, shifted right by
			// StartOffset, and opens top-left.
			var frameGeometry = CalculateGeometry();
			frameGeometry = frameGeometry.ToLocation();
			var end = frameGeometry.EndRect.BottomLeft;
			end = CreatePoint(EndOffset, end.Y);
			DrawEndSelectionBar(context, end);

			var start = frameGeometry.StartRect.TopLeft;
			start = CreatePoint(start.X + StartOffset, start.Y);
			DrawStartSelectionBar(context, start);
		}

		public void DrawStartSelectionBar(IDrawingSurface context, Point point)
		{
			DrawSelectionBar(context, point, CornerDirection.TopLeft, _BlockHighlighterDrawing.StartSelectionBar);
		}

		public void DrawEndSelectionBar(IDrawingSurface context, Point point)
		{
			DrawSelectionBar(context, point, CornerDirection.BottomRight, _BlockHighlighterDrawing.EndSelectionBar);
		}

		/// <summary>
		/// Public, so it repeats the IsSimpleRect check and draws nothing for a single-rectangle
		/// block even when called directly.
		/// </summary>
		public void DrawSelectionBar(IDrawingSurface context, Point point, CornerDirection direction, SelectionBar selectionBar)
		{
			if (IsSimpleRect())
			{
				return;
			}

			var thickness = new DoubleProperty(_BlockHighlighterDrawing.SelectionBarThickness);
			var pointProperty = new PointProperty(point);
			var widthProperty = new DoubleProperty(selectionBar.Width);
			var heightProperty = new DoubleProperty(selectionBar.Height);
			context.DrawSelectionBar(direction, _SelectionBarsColor, thickness, widthProperty, heightProperty, pointProperty);
		}

		/// <summary>
		/// True when the start and end rectangles share a top Y or IsSimpleBars forces it; the
		/// geometry is recomputed on each call.
		/// </summary>
		private bool IsSimpleRect()
		{
			var frameGeometry = CalculateGeometry();
			frameGeometry = frameGeometry.ToLocation();
			var upperLeftPoint = frameGeometry.StartRect.TopLeft;
			var upperRightPoint = frameGeometry.EndRect.TopLeft;
			return (double)upperLeftPoint.Y == (double)upperRightPoint.Y || _BlockHighlighterDrawing.IsSimpleBars;
		}

		/// <summary>
		/// A simple rect yields four corners spanning from start left plus StartOffset to x
		/// EndOffset. Otherwise the points trace a stepped outline: start bottom-left (plus an
		/// offset point), up to the start top, across to the end rectangle's x, down to its top,
		/// right to EndOffset, down to the end bottom, then back left.
		/// </summary>
		private List<Point> GetPoints()
		{
			var isSimpleRect = IsSimpleRect();
			var points = new List<Point>();
			var frameGeometry = CalculateGeometry();
			// Location is read before ToLocation replaces the geometry; selection outlines
			// subtract its X from the start edge.
			var location = frameGeometry.Location;
			frameGeometry = frameGeometry.ToLocation();
			if(frameGeometry == null)
			{
				return points;
			}
			var startPoint = frameGeometry.StartRect.BottomLeft;
			if(!isSimpleRect)
			{
				AddStartPoint(points, location, startPoint);
			}
			AddNewPoint(StartOffset, isSimpleRect, points, startPoint);
			var sp = frameGeometry.StartRect.TopLeft;
			sp = CreatePoint(sp.X + StartOffset, sp.Y);

			points.Add(sp);
			var ep = frameGeometry.EndRect.TopLeft;
			var secondPoint = CreatePoint(ep.X, sp.Y);
			if(!isSimpleRect)
			{
				points.Add(secondPoint);
				points.Add(ep);
			}
			// Skips a repeated corner when the end rectangle already begins at EndOffset, but a
			// simple rect needs it as one of its four corners.
			if((double)ep.X != EndOffset || isSimpleRect)
			{
				var startStretch = frameGeometry.EndRect.TopLeft;
				startStretch = CreatePoint(EndOffset, startStretch.Y);
				points.Add(startStretch);
			}
			var endStrech = frameGeometry.EndRect.BottomLeft;
			endStrech = CreatePoint(EndOffset, endStrech.Y);
			points.Add(endStrech);
			var endPoint = CreatePoint(0, endStrech.Y);
			if(!isSimpleRect)
			{
				AddEndPoint(points, location, startPoint, endPoint);
			}
			return points;
		}

		private Point CreatePoint(double x, double y)
		{
			return new Point(new Coordinate(x), new Coordinate(y));
		}

		private void AddNewPoint(int offset, bool isSimpleRect, List<Point> points, Point point)
		{
			if(offset != 0 | isSimpleRect)
			{
				var newPoint = CreatePoint((double)point.X + offset, (double)point.Y);
				points.Add(newPoint);
			}
		}

		private void AddStartPoint(List<Point> points, Point point, Point start)
		{
			if(_BlockHighlighterDrawing.IsSelection)
			{
				points.Add(CreatePoint((double)start.X - (double)point.X, (double)start.Y));
			}
			else
			{
				points.Add(start);
			}
		}

		/// <summary>
		/// Both offsets fall back to 0 when the binding is not a BlockPointsBinding.
		/// </summary>
		private int StartOffset
		{
			get
			{
				var blockPointsBinding = Binding as BlockPointsBinding;
				if(blockPointsBinding == null)
				{
					return 0;
				}
				return blockPointsBinding.StartOffset;
			}
		}

		private int EndOffset
		{
			get
			{
				var blockPointsBinding = Binding as BlockPointsBinding;
				if(blockPointsBinding == null)
				{
					return 0;
				}
				return blockPointsBinding.EndOffset;
			}
		}

		private void AddEndPoint(List<Point> points, Point point, Point start, Point end)
		{
			if(_BlockHighlighterDrawing.IsSelection)
			{
				points.Add(CreatePoint((double)start.X - (double)point.X, (double)end.Y));
			}
			else
			{
				points.Add(end);
			}
		}

		/// <summary>
		/// Stored in the property store; RedrawFrame takes the RGB for all three colors from it.
		/// </summary>
		public Color Color
		{
			get
			{
				return (Color)GetValue(_ColorName);
			}
			set
			{
				SetValue(_ColorName, value);
			}
		}

		private readonly ColorProperty _Color;
		private readonly ColorProperty _BorderColor;
		private readonly ColorProperty _SelectionBarsColor;
		private BlockHighlighterDrawing _BlockHighlighterDrawing;
		private string _ColorName = "FillColorName";
		private string _BorderColorName = "BorderColorName";
		private string _SelectionBarsColorName = "SelectionBarsColorName";
		private bool _WasPeak;
		/// <summary>
		/// Peak alpha of the pulse; _AChannel starts at 10 and rises toward it.
		/// </summary>
		private int _MaxAChannel = 35;
		private int _AChannel = 10;
	}
}
