/*
 * Draws a beacon of twelve corner marks, three nested sets of four, that start outside the bound
 * frame and close in on it. The constructor fixes the corner lengths, registers color and
 * side-length properties and places every corner from the frame geometry. Each RedrawFrame moves
 * all corners inward by one shared step and shrinks their lengths with the share of distance left.
 * It returns false once 3 units or less remain. Render draws the current state with the faintest
 * marks outermost and the strongest innermost.
 */
using System;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace DevExpress.CodeRush.PlugInCore.Adornments
{

	public class CornerBeaconAdornment : AnimatedAdornment
	{
		/// <summary>
		/// Starts 26 units out, in blue.
		/// </summary>
		public CornerBeaconAdornment(string feature, IElementFrame binding)
			: this(feature, binding, 26, Colors.Blue)
		{
		}

		/// <summary>
		/// Field initializers have already run, so with their values _CornerLength is 20 + 1 + 1 =
		/// 22 and _TrailingCornerLength is 22 + 1 = 23. PrepareAdornment comes last because it
		/// reads _Distance.
		/// </summary>
		public CornerBeaconAdornment(string feature, IElementFrame binding, double distance, Color color)
			: base(feature, binding)
		{
			_CornerLength = _LeadingCornerLength + _LeadingThickness + 1;
			_TrailingCornerLength = _CornerLength + _Thickness;

			_Distance = distance;
			_RemainDistance = distance;
			_ColorProperty = RegisterProperty(_ColorPropertyName, new ColorProperty(color)) as ColorProperty;
			_TrailingSideLength = RegisterProperty(_TrailingSideLengthName, new DoubleProperty(_TrailingCornerLength)) as DoubleProperty;
			_SideLength = RegisterProperty(_SideLengthName, new DoubleProperty(_CornerLength)) as DoubleProperty;
			_LeadingSideLength = RegisterProperty(_LeadingSideLengthName, new DoubleProperty(_LeadingCornerLength)) as DoubleProperty;
			PrepareAdornment();
		}

		/// <summary>
		/// Scales the three lengths by the share of distance left. The test reads the length set on
		/// the previous frame, so a single frame may dip below half of _CornerLength (11). Once the
		/// length is at or below 11, the next call pins the lengths at 11.5, 11 and 10. Example:
		/// with half the distance left, the side length becomes 22 × 0.5 = 11, and every later
		/// frame keeps it pinned.
		/// </summary>
		private void SetSideLength()
		{
			var newTrailingSideLength = _TrailingCornerLength * PassDistancePercent();
			var newSideLength = _CornerLength * PassDistancePercent();
			var newLeadingSideLength = _LeadingCornerLength * PassDistancePercent();

			var half = _CornerLength / 2;
			if(SideLength <= half)
			{
				TrailingSideLength = _TrailingCornerLength / 2;
				SideLength = half;
				LeadingSideLength = _LeadingCornerLength / 2;
				return;
			}

			SideLength = newSideLength;
			TrailingSideLength = newTrailingSideLength;
			LeadingSideLength = newLeadingSideLength;
		}

		private double GetStep()
		{
			var passDistancePercent = PassDistancePercent();
			if(passDistancePercent <= .35)
			{
				return 1.3 * Step;
			}
			return .6 * Step;
		}

		/// <summary>
		/// With distance 26 and 24 frames, Distance is about 36.77 and Step about 1.53, so each
		/// frame takes about 1.38. Sixteen frames draw, and the 17th, which leaves about 2.56,
		/// returns false. Lengths are updated from the new remaining distance before the corners
		/// move.
		/// </summary>
		public override bool RedrawFrame()
		{
			const double k = .9;
			var step = Step * k;
			_RemainDistance -= step;
			if(_RemainDistance <= 3)
			{
				return false;
			}
			SetSideLength();
			IncrementCorners(step);
			return true;
		}

		/// <summary>
		/// Signs are the reverse of the outward offsets set in PrepareAdornment, so each corner
		/// moves diagonally toward the frame by step on both axes and the three sets keep their
		/// spacing.
		/// </summary>
		private void IncrementCorners(double step)
		{
			//trailing corners
			_UpperLeftTrailingCorner.ChangeCoordinates(step, step);
			_UpperRightTrailingCorner.ChangeCoordinates(-step, step);
			_LowerLeftTrailingCorner.ChangeCoordinates(step, -step);
			_LowerRightTrailingCorner.ChangeCoordinates(-step, -step);

			//regular corners
			_UpperLeftCorner.ChangeCoordinates(step, step);
			_UpperRightCorner.ChangeCoordinates(-step, step);
			_LowerLeftCorner.ChangeCoordinates(step, -step);
			_LowerRightCorner.ChangeCoordinates(-step, -step);

			//leading corners
			_UpperLeftLeadingCorner.ChangeCoordinates(step, step);
			_UpperRightLeadingCorner.ChangeCoordinates(-step, step);
			_LowerLeftLeadingCorner.ChangeCoordinates(step, -step);
			_LowerRightLeadingCorner.ChangeCoordinates(-step, -step);
		}

		/// <summary>
		/// 1 before the first frame, shrinking as _RemainDistance is counted down.
		/// </summary>
		private double PassDistancePercent()
		{
			return _RemainDistance / _Distance;
		}

		/// <summary>
		/// Thickness and opacity properties are rebuilt on every call; trailing marks use opacity
		/// 0.1, regular 0.18 and leading 0.38, all in the one registered color.
		/// </summary>
		public override void Render(IDrawingSurface context)
		{
			var trailingCornerThickness = new DoubleProperty(_TrailingThickness);
			var cornerThickness = new DoubleProperty(_Thickness);
			var leadingCornerThickness = new DoubleProperty(_LeadingThickness);
			//draw corners
			//trailing corners
			var thickMarkOpacity = new DoubleProperty(0.1);
			context.DrawCorner(CornerDirection.TopLeft, _ColorProperty, trailingCornerThickness, thickMarkOpacity, _TrailingSideLength, _UpperLeftTrailingCorner);
			context.DrawCorner(CornerDirection.BottomLeft, _ColorProperty, trailingCornerThickness, thickMarkOpacity, _TrailingSideLength, _LowerLeftTrailingCorner);
			context.DrawCorner(CornerDirection.TopRight, _ColorProperty, trailingCornerThickness, thickMarkOpacity, _TrailingSideLength, _UpperRightTrailingCorner);
			context.DrawCorner(CornerDirection.BottomRight, _ColorProperty, trailingCornerThickness, thickMarkOpacity, _TrailingSideLength, _LowerRightTrailingCorner);

			//side corners
			var sideMarkOpacity = new DoubleProperty(0.18);
			context.DrawCorner(CornerDirection.TopLeft, _ColorProperty, cornerThickness, sideMarkOpacity, _SideLength, _UpperLeftCorner);
			context.DrawCorner(CornerDirection.BottomLeft, _ColorProperty, cornerThickness, sideMarkOpacity, _SideLength, _LowerLeftCorner);
			context.DrawCorner(CornerDirection.TopRight, _ColorProperty, cornerThickness, sideMarkOpacity, _SideLength, _UpperRightCorner);
			context.DrawCorner(CornerDirection.BottomRight, _ColorProperty, cornerThickness, sideMarkOpacity, _SideLength, _LowerRightCorner);

			//leading corners
			var leadingMarkOpacity = new DoubleProperty(.38);
			context.DrawCorner(CornerDirection.TopLeft, _ColorProperty, leadingCornerThickness, leadingMarkOpacity, _LeadingSideLength, _UpperLeftLeadingCorner);
			context.DrawCorner(CornerDirection.BottomLeft, _ColorProperty, leadingCornerThickness, leadingMarkOpacity, _LeadingSideLength, _LowerLeftLeadingCorner);
			context.DrawCorner(CornerDirection.TopRight, _ColorProperty, leadingCornerThickness, leadingMarkOpacity, _LeadingSideLength, _UpperRightLeadingCorner);
			context.DrawCorner(CornerDirection.BottomRight, _ColorProperty, leadingCornerThickness, leadingMarkOpacity, _LeadingSideLength, _LowerRightLeadingCorner);
		}

		/// <summary>
		/// Left corners come from the start rectangle's top-left and bottom-left, and right corners
		/// from the end rectangle's top-left and bottom-left, all after ToLocation.
		/// </summary>
		private void PrepareAdornment()
		{
			var frameGeometry = CalculateGeometry();
			frameGeometry = frameGeometry.ToLocation();
			PrepareAdornment(_Distance, frameGeometry.StartRect.TopLeft, frameGeometry.StartRect.BottomLeft, frameGeometry.EndRect.TopLeft, frameGeometry.EndRect.BottomLeft);
		}

		private void PrepareAdornment(double distance, Point upperLeftPoint, Point lowerLefttPoint, Point upperRightPoint, Point lowerRightPoint)
		{
			PrepareAdornment(distance, upperLeftPoint.X.Value, upperLeftPoint.Y.Value, lowerLefttPoint.X.Value, lowerLefttPoint.Y.Value, upperRightPoint.X.Value, upperRightPoint.Y.Value, lowerRightPoint.X.Value, lowerRightPoint.Y.Value);
		}

		/// <summary>
		/// Offsets each corner outward from its frame point: leading by distance, regular by
		/// distance plus the leading thickness, and trailing by that plus the regular thickness.
		/// With distance 26 and thicknesses of 1, the upper-left corners sit at (x − 26, y − 26),
		/// (x − 27, y − 27) and (x − 28, y − 28). Left corners subtract from X and right ones add;
		/// upper corners subtract from Y and lower ones add.
		/// </summary>
		private void PrepareAdornment(double distance, double upperLeftX, double upperLeftY, double lowerLeftX, double lowerLeftY, double upperRightX, double upperRightY, double lowerRightX, double lowerRightY)
		{
			var trailingDistance = distance + _LeadingThickness + _Thickness;
			//trailing corners
			_UpperLeftTrailingCorner = RegisterProperty(_UpperLeftTrailingCornerName, new PointProperty(upperLeftX - trailingDistance, upperLeftY - trailingDistance)) as PointProperty;
			_UpperRightTrailingCorner = RegisterProperty(_UpperRightTrailingCornerName, new PointProperty(upperRightX + trailingDistance, upperRightY - trailingDistance)) as PointProperty;
			_LowerLeftTrailingCorner = RegisterProperty(_LowerLeftTrailingCornerName, new PointProperty(lowerLeftX - trailingDistance, lowerLeftY + trailingDistance)) as PointProperty;
			_LowerRightTrailingCorner = RegisterProperty(_LowerRightTrailingCornerName, new PointProperty(lowerRightX + trailingDistance, lowerRightY + trailingDistance)) as PointProperty;

			//regular corners
			var sideDistance = distance + _LeadingThickness;
			_UpperLeftCorner = RegisterProperty(_UpperLeftCornerName, new PointProperty(upperLeftX - sideDistance, upperLeftY - sideDistance)) as PointProperty;
			_UpperRightCorner = RegisterProperty(_UpperRightCornerName, new PointProperty(upperRightX + sideDistance, upperRightY - sideDistance)) as PointProperty;
			_LowerLeftCorner = RegisterProperty(_LowerLeftCornerName, new PointProperty(lowerLeftX - sideDistance, lowerLeftY + sideDistance)) as PointProperty;
			_LowerRightCorner = RegisterProperty(_LowerRightCornerName, new PointProperty(lowerRightX + sideDistance, lowerRightY + sideDistance)) as PointProperty;

			//leading corners
			_UpperLeftLeadingCorner = RegisterProperty(_UpperLeftLeadingCornerName, new PointProperty(upperLeftX - distance, upperLeftY - distance)) as PointProperty;
			_UpperRightLeadingCorner = RegisterProperty(_UpperRightLeadingCornerName, new PointProperty(upperRightX + distance, upperRightY - distance)) as PointProperty;
			_LowerLeftLeadingCorner = RegisterProperty(_LowerLeftLeadingCornerName, new PointProperty(lowerLeftX - distance, lowerLeftY + distance)) as PointProperty;
			_LowerRightLeadingCorner = RegisterProperty(_LowerRightLeadingCornerName, new PointProperty(lowerRightX + distance, lowerRightY + distance)) as PointProperty;
		}

		public Color Color
		{
			get
			{
				return (Color)GetValue(_ColorPropertyName);
			}
			set
			{
				SetValue(_ColorPropertyName, value);
			}
		}

		/// <summary>
		/// SetSideLength reads SideLength back from the property store to decide when to stop
		/// shrinking.
		/// </summary>
		public double TrailingSideLength
		{
			get
			{
				return (double)GetValue(_TrailingSideLengthName);
			}
			set
			{
				SetValue(_TrailingSideLengthName, value);
			}
		}

		public double SideLength
		{
			get
			{
				return (double)GetValue(_SideLengthName);
			}
			set
			{
				SetValue(_SideLengthName, value);
			}
		}

		public double LeadingSideLength
		{
			get
			{
				return (double)GetValue(_LeadingSideLengthName);
			}
			set
			{
				SetValue(_LeadingSideLengthName, value);
			}
		}

		/// <summary>
		/// Diagonal of a move of _Distance along both axes, √2 × 26 ≈ 36.77 by default; the base
		/// class divides it by the frame count for Step.
		/// </summary>
		protected override double Distance
		{
			get
			{
				return Math.Sqrt(_Distance * _Distance + _Distance * _Distance);
			}
		}

		private double _CornerLength;
		private double _TrailingCornerLength;
		/// <summary>
		/// Length of the innermost marks; the other two lengths are derived from it in the
		/// constructor.
		/// </summary>
		private double _LeadingCornerLength = 20;
		/// <summary>
		/// Starting gap between the leading corners and the frame; the constructor overwrites it
		/// with its argument, and _RemainDistance counts down from it.
		/// </summary>
		private double _Distance = 26;
		private double _RemainDistance;

		/// <summary>
		/// Besides line width, these thicknesses space the three corner sets apart in
		/// PrepareAdornment.
		/// </summary>
		private int _TrailingThickness = 1;
		private int _Thickness = 1;
		private int _LeadingThickness = 1;
		private string _ColorPropertyName = "ColorProperty";
		private string _TrailingSideLengthName = "TrailingSideLengthName";
		private string _SideLengthName = "SideLengthName";
		private string _LeadingSideLengthName = "LeadingSideLengthName";
		private string _UpperLeftCornerName = "UpperLeftCorner";
		private string _UpperRightCornerName = "UpperRightCorner";
		private string _LowerLeftCornerName = "BottomLeftCorner";
		private string _LowerRightCornerName = "BottomRightCorner";
		private string _UpperLeftTrailingCornerName = "TrailingUpperLeftCorner";
		private string _UpperRightTrailingCornerName = "TrailingUpperRightCorner";
		private string _LowerLeftTrailingCornerName = "TrailingBottomLeftCorner";
		private string _LowerRightTrailingCornerName = "TrailingBottomRightCorner";
		private string _UpperLeftLeadingCornerName = "LeadingUpperLeftCorner";
		private string _UpperRightLeadingCornerName = "LeadingUpperRightCorner";
		private string _LowerLeftLeadingCornerName = "LeadingBottomLeftCorner";
		private string _LowerRightLeadingCornerName = "LeadingBottomRightCorner";

		private PointProperty _UpperLeftTrailingCorner;
		private PointProperty _UpperRightTrailingCorner;
		private PointProperty _LowerLeftTrailingCorner;
		private PointProperty _LowerRightTrailingCorner;

		private PointProperty _UpperLeftCorner;
		private PointProperty _UpperRightCorner;
		private PointProperty _LowerLeftCorner;
		private PointProperty _LowerRightCorner;

		private PointProperty _UpperLeftLeadingCorner;
		private PointProperty _UpperRightLeadingCorner;
		private PointProperty _LowerLeftLeadingCorner;
		private PointProperty _LowerRightLeadingCorner;

		private DoubleProperty _TrailingSideLength;
		private DoubleProperty _SideLength;
		private DoubleProperty _LeadingSideLength;

		private ColorProperty _ColorProperty;
	}
}
