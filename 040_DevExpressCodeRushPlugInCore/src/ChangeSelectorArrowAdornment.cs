/*
 * Draws a blue Bezier arrow in a text view from a location point to an insertion point. The
 * constructor stores the offset between the two points and the view's line height. Render takes
 * the start point from the base frame geometry, builds four curve points from it and draws them.
 * The curve's shape depends on whether the two points lie within one line height of each other
 * vertically.
 */
namespace DevExpress.CodeRush.PlugInCore
{
    using DevExpress.CodeRush.Core;
    using DevExpress.ZenmeRix.Adornments;
    using DevExpress.ZenmeRix.Platform.Drawing;

    public class ChangeSelectorArrowAdornment : ViewPortAdornment
    {
        double _ArrowHeight;
        double _ArrowLength;
        Color _ArrowColor = Colors.Blue;
        int _LineHeight;
        int _ReplacementArrowRadius = 30;

        public ChangeSelectorArrowAdornment(TextView textView, Point locationPoint, Point insertionPoint)
            : base(textView, locationPoint, false)
        {
            // Offsets are kept relative to the location point, so GetArrowPoints can rebuild the
            // end point from whatever start point the geometry reports.
            _ArrowHeight = insertionPoint.Y - locationPoint.Y;
            _ArrowLength = insertionPoint.X - locationPoint.X;
            _LineHeight = textView.LineHeight;
        }

        void DrawArrow(IDrawingSurface context, Point[] arrowPoints)
        {
            // A cubic Bezier needs exactly four points: start, two control points and end.
            if (arrowPoints.Length != 4)
                return;

            context.DrawBezierLineWithArrowCap(_ArrowColor, arrowPoints);
        }

        public override void Render(IDrawingSurface context)
        {
            ElementFrameGeometry geometry = CalculateGeometry();
            geometry = geometry.ToLocation();
            Point[] arrowPoints = GetArrowPoints(geometry.StartPoint);
            DrawArrow(context, arrowPoints);
        }

        Point[] GetArrowPoints(Point startPoint)
        {
            Point firstCurvePoint = new Point(startPoint.X - (_ReplacementArrowRadius / 2), startPoint.Y);
            Point secondCurvePoint = new Point(startPoint.X - (_ReplacementArrowRadius), startPoint.Y + _ArrowHeight / 4);
            // Points less than one line height apart vertically, such as a 5-pixel drop with a
            // 16-pixel line, get control points at 30% and 60% across and twice the drop down, so
            // the curve bows below instead of to the left.
            if (System.Math.Abs(_ArrowHeight) < _LineHeight)
            {
                firstCurvePoint = new Point(startPoint.X + _ArrowLength * 0.3, startPoint.Y + 2 * _ArrowHeight);
                secondCurvePoint = new Point(startPoint.X + _ArrowLength * 0.6, startPoint.Y + 2 * _ArrowHeight);
            }
            
            Point endPoint = new Point(startPoint.X + _ArrowLength, startPoint.Y + _ArrowHeight);

            Point[] result = new Point[4];
            result[0] = startPoint;
            result[1] = firstCurvePoint;
            result[2] = secondCurvePoint;
            result[3] = endPoint;

            return result;
        }
    }
}
