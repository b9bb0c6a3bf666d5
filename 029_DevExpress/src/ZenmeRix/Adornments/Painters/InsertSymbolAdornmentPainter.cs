/*
 * Draws an insert-symbol shape at a source point. The constructor sets the character-width and
 * line-height denominators, and GetPoints lays out the outline as a long chain of relative offsets
 * that starts from the given point and ends on startPt.
 */
using DevExpress.CodeRush.StructuralParser;
using Point = DevExpress.ZenmeRix.Platform.Drawing.Point;

namespace DevExpress.ZenmeRix.Adornments.Painters
{
    public class InsertSymbolAdornmentPainter : PointAdornmentPainter
    {
        public InsertSymbolAdornmentPainter(ViewElementFrameInfo viewInfo, SourcePoint point)
            : base(viewInfo, point)
        {
            SetScalingDenominators(400.00, 800.00);
        }
        protected override Point[] GetPoints(Point startPt)
        {
            // The first step takes startPt by ref. Each later step is offset from the running
            // point pt that the previous call left.
            Point pt = NewPoint(ref startPt, -5, 647);
            // The last relative step uses the NewPoint overload without ref, and nothing after it
            // reads pt.
            Point[] points = new Point[] { pt, NewPoint(ref pt, 26, 53), NewPoint(ref pt, 27, 55), NewPoint(ref pt, 64, 84), NewPoint(ref pt, 12, 16), NewPoint(ref pt, -30, 19), NewPoint(ref pt, -9, 11), 
                                           NewPoint(ref pt, -146, -158), NewPoint(ref pt, -1, -61), NewPoint(ref pt, -32, 4), NewPoint(ref pt, -13, 1), NewPoint(ref pt, -30, 32), NewPoint(ref pt, -61, 50), NewPoint(ref pt, -61, 49), NewPoint(ref pt, -40, 6), NewPoint(ref pt, -35, 28), NewPoint(ref pt, -37, 23), NewPoint(ref pt, -14, 19), NewPoint(ref pt, -9, 10), NewPoint(ref pt, -15, 14), NewPoint(ref pt, -37, -19), NewPoint(ref pt, 26, -28), 
                                           NewPoint(ref pt, 15, -20), NewPoint(ref pt, 40, -16), NewPoint(ref pt, 64, -61), NewPoint(ref pt, 63, -65), NewPoint(ref pt, 26, -34), NewPoint(ref pt, 32, -17), NewPoint(ref pt, 56, -13), NewPoint(ref pt, -20, -16), NewPoint(ref pt, 34, -1), NewPoint(ref pt, 32, -1), NewPoint(ref pt, 27, -16), NewPoint(ref pt, 21, 7), NewPoint(ref pt, 55, 8), NewPoint(pt, -42, 13), startPt };
            return points;
        }
    }
}
