/*
 * Outlines a source range with a closed brush-stroke shape. The constructor passes four scaling
 * denominators, and GetPoints builds the outline from a start point as a chain of relative steps.
 */
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Platform.Drawing;
using Point = DevExpress.ZenmeRix.Platform.Drawing.Point;

namespace DevExpress.ZenmeRix.Adornments.Painters
{
    public class BrushStrokeAdornmentPainter : RangeAdornmentPainter
    {
        public BrushStrokeAdornmentPainter(ViewElementFrameInfo viewInfo, SourceRange range)
            : base(viewInfo, range)
        {
            SetScalingDenominators(348.0, 0.3965499997138977, 52.5, 100.0);
        }

        protected override Point[] GetPoints(Point startPt)
        {
            // Each offset is taken from the running point pt, which the calls receive by ref.
            // NewCharPoint steps alternate with NewPoint steps, and the list ends on startPt.
            Point pt = NewCharPoint(ref startPt, 7, 22);
            Point[] points = new Point[] { pt, NewPoint(ref pt, 121, -18), NewPoint(ref pt, 123, 0), NewPoint(ref pt, 104, 18), 
                                                       NewCharPoint(ref pt, 31, 5), NewCharPoint(ref pt, -6, 64), NewCharPoint(ref pt, -24, -4), NewPoint(ref pt, -105, -15), 
                                                       NewPoint(ref pt, -110, 0), NewPoint(ref pt, -133, 14), NewCharPoint(ref pt, -24, 3), NewCharPoint(ref pt, 0, -63), startPt };
            return points;
        }
    }
}
