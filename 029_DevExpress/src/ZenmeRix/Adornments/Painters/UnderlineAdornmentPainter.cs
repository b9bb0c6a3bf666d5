/*
 * Range painter that supplies a 16-point Bezier outline, placed by chained, scaled offsets from
 * each line's start point, with its own scaling denominators set in the constructor.
 */
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace DevExpress.ZenmeRix.Adornments.Painters
{
    public class UnderlineAdornmentPainter : RangeAdornmentPainter
    {
        #region construction
        public UnderlineAdornmentPainter(ViewElementFrameInfo viewInfo, SourceRange range)
            : base(viewInfo, range)
        {
            //set default scaling denominators for this painter
            this.SetScalingDenominators(560, 0.0, 60, 126);
        }
        #endregion

        #region Overrides
        protected override Point[] GetPoints(Point startPt)
        {
            // The first point is offset from the start by the character and vertical scales only;
            // each later ref call moves point, so every offset is relative to the one before.
            Point point = NewCharPoint(ref startPt, 0, 99);
            Point firstPoint = point;
            // NewPoint steps stretch with the line's measured width, while NewCharPoint steps stay
            // sized to the space width.
            Point point2 = NewPoint(ref point, 156, -11);
            Point point3 = NewPoint(ref point, 265, -3);
            Point point4 = NewPoint(ref point, 139, 8);
            Point point5 = NewCharPoint(ref point, 11, 0);
            Point point6 = NewCharPoint(ref point, 5, 1);
            Point point7 = NewCharPoint(ref point, -1, 6);
            Point point8 = NewCharPoint(ref point, -2, 11);
            Point point9 = NewCharPoint(ref point, 1, 8);
            Point point10 = NewCharPoint(ref point, -10, 0);
            Point point11 = NewPoint(ref point, -167, -9);
            Point point12 = NewPoint(ref point, -274, 4);
            Point point13 = NewPoint(ref point, -117, 12);
            Point point14 = NewCharPoint(ref point, -14, 2);
            Point point15 = NewCharPoint(ref point, -2, -28);
            Point point16 = NewCharPoint(ref point, 10, -1);
            // The 16 points are one start point plus five groups of three, the 3n+1 layout of
            // chained cubic Bezier curves.
            return new Point[] { firstPoint, point2, point3, point4, point5, point6, point7, point8, point9, point10, 
                point11, point12, point13, point14, point15, point16};
        }
        #endregion

    }
}
