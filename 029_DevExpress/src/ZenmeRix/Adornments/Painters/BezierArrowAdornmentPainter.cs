/*
 * Draws a curved arrow between the start and end rectangles of the frame geometry, as one cubic
 * Bezier line with a drawn head at the end. Render first picks the two rectangles, swapping them
 * when Inverted is set. CalculateStartAndStopPoints then clips the centre-to-centre direction to
 * each rectangle's edge, and CalculatePoints builds the control points and applies the offset.
 * PaintLine and PaintCap draw the curve and the head. The geometry methods share the painter's
 * fields (_Start, _End, the control points, rotation and offsets), so they must run in this order
 * within one Render.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Base.Drawing;
using DevExpress.ZenmeRix.Common;
using DevExpress.ZenmeRix.Platform.Drawing;
using Color = DevExpress.ZenmeRix.Platform.Drawing.Color;

namespace DevExpress.ZenmeRix.Adornments.Painters
{
    public class BezierArrowAdornmentPainter : ViewAdornmentPainter
    {
        /// <summary>
        /// Half-angle in degrees between each arrowhead barb and the shaft direction.
        /// </summary>
        private const double FLT_ArrowAngleOut = 22.0;
        /// <summary>
        /// The head length is PenWidth times this value. With the defaults it is 2.85 × 6.5 =
        /// 18.525.
        /// </summary>
        private double _ArrowLengthMultiplier = 6.5;
        /// <summary>
        /// Rotation in degrees used to bow the curve. Its sign may be flipped during Render
        /// depending on where the rectangles sit, and it is restored afterwards.
        /// </summary>
        private double _ControlPointRotation;
        private Color _Color;
        private double _PenWidth = 2.85;
        private Point _Start;
        private Point _End;
        private Point _StartControl;
        private Point _EndControl;
        private Point _ShortEnd;
        /// <summary>
        /// Offset added to every curve point, set through SetOffset.
        /// </summary>
        private double _DeltaX;
        private double _DeltaY;
        private bool _Inverted;

        public BezierArrowAdornmentPainter(ViewElementFrameInfo viewInfo) : base(viewInfo)
        {
        }

        /// <summary>
        /// Finds where the segment starting at offset, with the given rise and run, crosses the
        /// horizontal line y = yPos. It returns false when the line lies outside the segment's
        /// vertical span. A zero rise is rejected before dividing.
        /// </summary>
        bool FoundPointOnHorizontalLine(double yPos, Point offset, double rise, double run, ref Point point)
        {
            bool result = false;
            double dy = yPos - offset.Y;
            if (IsBetween(dy, 0, rise))
            {
                if (rise == 0)
                    return false;
                double dx = dy * run / rise;
                if (IsBetween(dx, 0, run))
                {
                    point = new Point(offset.X + dx, offset.Y + dy);
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// This is the vertical-line counterpart. It divides by run, so callers must pass a nonzero
        /// run; GetIntersectingPoint handles run == 0 before calling it.
        /// </summary>
        bool FoundPointOnVerticalLine(double xPos, Point offset, double rise, double run, ref Point point)
        {
            bool result = false;
            double dx = xPos - offset.X;
            if (IsBetween(dx, 0, run))
            {
                double dy = dx * (rise / run);
                if (IsBetween(dy, 0, rise))
                {
                    point = new Point(offset.X + dx, offset.Y + dy);
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the first crossing of segment pt1→pt2 with an edge of rect, testing the left,
        /// right, top and bottom edges in that order. For example, with rect (0,0,10,10), pt1 (5,5)
        /// and pt2 (25,5), the left test gives dx = -5 and is rejected. The right test gives
        /// (10,5), which lies on the edge and is returned.
        /// </summary>
        public Point GetIntersectingPoint(Rect rect, Point pt1, Point pt2)
        {
            double rise = pt2.Y - pt1.Y;
            double run = pt2.X - pt1.X;
            // For a vertical segment, the result is the top edge when it lies between the two y
            // values, and the bottom edge otherwise.
            if (run == 0)
            {
                if (IsBetween(rect.Top, pt1.Y, pt2.Y))
                    return new Point(pt1.X, rect.Top);
                else
                    return new Point(pt1.X, rect.Bottom);
            }
            Point result = Point.Zero;
            if (FoundPointOnVerticalLine(rect.Left, pt1, rise, run, ref result))
                if (IsBetween(result.Y, rect.Top, rect.Bottom))
                    return result;
            if (FoundPointOnVerticalLine(rect.Right, pt1, rise, run, ref result))
                if (IsBetween(result.Y, rect.Top, rect.Bottom))
                    return result;
            if (FoundPointOnHorizontalLine(rect.Top, pt1, rise, run, ref result))
                if (IsBetween(result.X, rect.Left, rect.Right))
                    return result;
            if (FoundPointOnHorizontalLine(rect.Bottom, pt1, rise, run, ref result))
                if (IsBetween(result.X, rect.Left, rect.Right))
                    return result;
            // If no edge is crossed, the segment's first point is returned.
            return pt1;
        }

        /// <summary>
        /// Moves startPoint along the line toward targetPoint by distance, or away from it when
        /// distance is negative. For example, start (0,0), target (3,4) and distance 5 give deltaY
        /// = 5/√(9/16+1) = 4 and deltaX = 3, so the result is (3,4). A distance of -5 gives
        /// (-3,-4). A distance of 0 returns startPoint.
        /// </summary>
        public Point MovePointTo(Point startPoint, Point targetPoint, double distance)
        {
            double deltaX;
            double deltaY;

            int moveDirection = Math.Sign(distance);
            // Here vy holds the X difference and vx holds the Y difference, both multiplied by the
            // move direction.
            double vy = (targetPoint.X - startPoint.X) * moveDirection;
            double vx = (targetPoint.Y - startPoint.Y) * moveDirection;
            if (vx == 0)
            {
                deltaY = 0;
                deltaX = distance;
            }
            else
            {
                deltaY = (double)(distance / Math.Sqrt(vy * vy / (vx * vx) + 1));
                deltaX = deltaY * vy / vx;
            }
            // The square root loses the signs, so each delta is given the sign of its direction
            // component. For example, with start (0,0), target (-10,0) and distance 5, deltaX
            // becomes -5.
            if (Math.Sign(vy) != Math.Sign(deltaX))
                deltaX = -deltaX;
            if (Math.Sign(vx) != Math.Sign(deltaY))
                deltaY = -deltaY;

            return new Point(startPoint.X + deltaX, startPoint.Y + deltaY);
        }

        /// <summary>
        /// Rotates point around pivot by deltaRotation degrees. For example, pivot (0,0), point
        /// (10,0) and 90 degrees give (0,10).
        /// </summary>
        public Point RotatePoint(Point pivot, Point point, double deltaRotation)
        {
            // Converts degrees to radians and negates the angle. The sine and cosine are then kept
            // at float precision.
            double angle = deltaRotation * Math.PI / -180; // Pi
            float sn = (float)Math.Sin(angle);
            float cs = (float)Math.Cos(angle);
            double x = point.X;
            double y = point.Y;
            double rotatedX = (x - pivot.X) * cs + (y - pivot.Y) * sn;
            double rotatedY = -(x - pivot.X) * sn + (y - pivot.Y) * cs;

            double finalX = rotatedX + pivot.X;
            double finalY = rotatedY + pivot.Y;
            return new Point(finalX, finalY);
        }

        public static Point GetCenterPoint(Rect rect)
        {
            return new Point(rect.X + (rect.Width / 2), rect.Y + (rect.Height / 2));
        }

        /// <summary>
        /// The test is inclusive at both ends, and the two bounds may be given in either order.
        /// </summary>
        public static bool IsBetween(double testValue, double value1, double value2)
        {
            double low = Math.Min(value1, value2);
            double high = Math.Max(value1, value2);
            return testValue >= low && testValue <= high;
        }

        /// <summary>
        /// pt1 is the barb length back from the tip toward the control point, and pt2 is at 70% of
        /// that length, forming the notch between the barbs. pt3 and pt4 are pt1 rotated by
        /// ±angleOut around the tip.
        /// </summary>
        private AdornmentGraphicsPath GetArrowCapPath(Point endPoint, Point controlPoint, double length, double angleOut)
        {
            Point pt1 = MovePointTo(endPoint, controlPoint, length);
            Point pt2 = MovePointTo(endPoint, controlPoint, length * 0.7f);
            Point pt3 = RotatePoint(endPoint, pt1, -angleOut);
            Point pt4 = RotatePoint(endPoint, pt1, angleOut);
            // Read as a start point followed by three points per cubic segment, these ten points
            // form three segments. Each segment's controls sit on its own ends, so the strokes run
            // straight from the tip to one barb, in to the notch, and out to the other barb.
            Point[] arrowStroke = { endPoint, endPoint, pt3, pt3, pt3, pt2, pt2, pt2, pt4, pt4 };
            AdornmentGraphicsPath capPath = new AdornmentGraphicsPath();
            capPath.AddBeziers(arrowStroke);
            return capPath;
        }

        /// <summary>
        /// Aims each end of the curve by rotating the other rectangle's centre about this
        /// rectangle's centre. It then clips that direction to the rectangle's edge, giving the
        /// start and end of the curve.
        /// </summary>
        private void CalculateStartAndStopPoints(Rect startRect, Rect endRect)
        {
            // Shrinks both rectangles vertically by an eighth of their height before the centres
            // and edge crossings are taken.
            startRect.Inflate(0, -(startRect.Height / 8));
            endRect.Inflate(0, -(endRect.Height / 8));
            Point startCenter = GetCenterPoint(startRect);
            Point endCenter = GetCenterPoint(endRect);
            // Flips the bow direction when the start lies left of, or level with, the end. This
            // changes the field itself, so Render restores it afterwards.
            if (startCenter.X <= endCenter.X)
                _ControlPointRotation = -_ControlPointRotation;
            // The X offset is mirrored only when the start is above or level with the end and to
            // its right.
            if (startCenter.Y <= endCenter.Y && startCenter.X > endCenter.X)
                _DeltaX = -_DeltaX;
            Point startControlPoint = RotatePoint(startCenter, endCenter, _ControlPointRotation);
            Point endControlPoint = RotatePoint(endCenter, startCenter, -_ControlPointRotation);
            // The end point is clipped from the rotated control toward the end centre. If no edge
            // is crossed, GetIntersectingPoint falls back to endControlPoint.
            _Start = GetIntersectingPoint(startRect, startCenter, startControlPoint);
            _End = GetIntersectingPoint(endRect, endControlPoint, endCenter);
        }

        /// <summary>
        /// Must run after CalculateStartAndStopPoints, because it reads the possibly negated
        /// rotation and the clipped _Start and _End.
        /// </summary>
        private void CalculatePoints()
        {
            double multiplier = _ControlPointRotation;
            double length = _PenWidth * _ArrowLengthMultiplier;
            // Each control point starts a third of the way along the straight chord from its own
            // end. It is then rotated about that end, in opposite directions at the two ends.
            _StartControl = new Point(_Start.X + ((_End.X - _Start.X) / 3), _Start.Y + ((_End.Y - _Start.Y) / 3));
            _StartControl = RotatePoint(_Start, _StartControl, multiplier);
            _EndControl = new Point(_End.X - ((_End.X - _Start.X) / 3), _End.Y - ((_End.Y - _Start.Y) / 3));
            _EndControl = RotatePoint(_End, _EndControl, -multiplier);
            // The line stops half a head length short of the tip, inside the arrowhead. With the
            // defaults that is 18.525 / 2 ≈ 9.26 back along the direction of the end control.
            _ShortEnd = MovePointTo(_End, _EndControl, length / 2);
            // The offset is applied after all geometry is computed, so it shifts the whole arrow
            // without changing its shape.
            _Start = _Start.Offset(_DeltaX, _DeltaY);
            _StartControl = _StartControl.Offset(_DeltaX, _DeltaY);
            _EndControl = _EndControl.Offset(_DeltaX, _DeltaY);
            _ShortEnd = _ShortEnd.Offset(_DeltaX, _DeltaY);
            _End = _End.Offset(_DeltaX, _DeltaY);
        }

        private void PaintLine(IDrawingSurface context)
        {
            List<Point> controlPoints = new List<Point>();
            controlPoints.Add(_Start);
            controlPoints.Add(_StartControl);
            controlPoints.Add(_EndControl);
            controlPoints.Add(_ShortEnd);
            context.DrawBezierLine(new ColorProperty(_Color), controlPoints, _PenWidth);
        }

        /// <summary>
        /// The head is built at the shifted _End, pointing away from _EndControl, and each Bezier
        /// is drawn with the same color passed twice.
        /// </summary>
        private void PaintCap(IDrawingSurface context)
        {
            double length = _PenWidth * _ArrowLengthMultiplier;
            AdornmentGraphicsPath capPath = GetArrowCapPath(_End, _EndControl, length, FLT_ArrowAngleOut);
            if (capPath == null)
                return;
            foreach (AdornmentBezierPoints bezierPoints in capPath.Beziers)
                context.DrawBezier(new ColorProperty(_Color), new ColorProperty(_Color), bezierPoints.Points);
        }

        /// <summary>
        /// Recomputes every point on each call, so values set through Start and End are replaced
        /// here.
        /// </summary>
        public override void Render(IDrawingSurface context)
        {
            ElementFrameGeometry geometry = ViewInfo.ElementFrameGeometry;
            geometry = geometry.ToLocation();
            // Inverted swaps the rectangles, so the arrow points from the end rectangle back to
            // the start rectangle.
            Rect startRect = Inverted ? geometry.EndRect : geometry.StartRect;
            Rect endRect = Inverted ? geometry.StartRect : geometry.EndRect;
            // The rotation and X offset are saved because CalculateStartAndStopPoints may negate
            // them. Restoring them keeps the sign from alternating from one render to the next.
            double rotation = _ControlPointRotation;
            double deltaX = _DeltaX;
            CalculateStartAndStopPoints(startRect, endRect);
            CalculatePoints();
            _ControlPointRotation = rotation;
            _DeltaX = deltaX;
            PaintLine(context);
            PaintCap(context);
        }

        /// <summary>
        /// The integer offsets are stored as doubles, and CalculatePoints adds them to every curve
        /// point.
        /// </summary>
        public void SetOffset(int deltaX, int deltaY)
        {
            _DeltaX = deltaX;
            _DeltaY = deltaY;
        }

        public double ArrowLengthMultiplier
        {
            get { return _ArrowLengthMultiplier; }
            set { _ArrowLengthMultiplier = value; }
        }

        public Color Color
        {
            get { return _Color; }
            set { _Color = value; }
        }

        public double ControlPointRotation
        {
            get { return _ControlPointRotation; }
            set { _ControlPointRotation = value; }
        }

        /// <summary>
        /// Holds the computed curve start after a Render, which overwrites any value assigned here.
        /// </summary>
        public Point Start
        {
            get { return _Start; }
            set { _Start = value; }
        }

        public Point End
        {
            get { return _End; }
            set { _End = value; }
        }

        public double PenWidth
        {
            get { return _PenWidth; }
            set { _PenWidth = value; }
        }

        public bool Inverted { get => _Inverted; set => _Inverted = value; }
    }
}
