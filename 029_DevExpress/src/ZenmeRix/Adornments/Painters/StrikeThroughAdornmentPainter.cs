/*
 * Range painter that supplies a fixed outline of 25 Bezier points, placed by chained, scaled
 * offsets from each line's start point, and sets its own scaling denominators in the constructor.
 */
using System;

using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace DevExpress.ZenmeRix.Adornments.Painters
{
    public class StrikeThroughAdornmentPainter : RangeAdornmentPainter
    {
        #region Construction
        /// <summary>
        /// Uses the range carried by the frame's own view information.
        /// </summary>
        public StrikeThroughAdornmentPainter(ViewElementFrameInfo viewInfo)
            : this(viewInfo, viewInfo.Range) { }

        public StrikeThroughAdornmentPainter(ViewElementFrameInfo viewInfo, SourceRange range)
            : base(viewInfo, range)
        {
            //set default scaling denominators for this painter
            this.SetScalingDenominators(1382, 0.14, 100, 200);
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Each ref call moves point0, so each offset is relative to the previous point rather than
        /// to the start; NewPoint steps use the word scale and NewCharPoint steps use the character
        /// scale.
        /// </summary>
        protected override Point[] GetPoints(Point startPt)
        {
            // The ref call also moves startPt to this first point, so point23 is measured from
            // here and point24 equals firstPoint, which closes the outline.
            Point point0 = NewCharPoint(ref startPt, 2, 90);
            Point firstPoint = point0;
            Point point1 = NewPoint(ref point0, 10, -11);
            Point point2 = NewPoint(ref point0, 132, -3);
            Point point3 = NewPoint(ref point0, 116, -5);
            Point point4 = NewPoint(ref point0, 117, -4);
            Point point5 = NewPoint(ref point0, 587, 3);
            Point point6 = NewPoint(ref point0, 70, 5);
            Point point7 = NewPoint(ref point0, 71, 5);
            Point point8 = NewPoint(ref point0, 271, 10);
            Point point9 = NewCharPoint(ref point0, 6, 4);
            Point point10 = NewCharPoint(ref point0, 6, 3);
            Point point11 = NewCharPoint(ref point0, 6, 10);
            Point point12 = NewCharPoint(ref point0, -8, 0);
            Point point13 = NewCharPoint(ref point0, -8, 0);
            Point point14 = NewPoint(ref point0, -271, -10);
            Point point15 = NewPoint(ref point0, -70, -3);
            Point point16 = NewPoint(ref point0, -73, -3);
            Point point17 = NewPoint(ref point0, -639, 5);
            Point point18 = NewPoint(ref point0, -63, 5);
            Point point19 = NewPoint(ref point0, -64, 4);
            Point point20 = NewPoint(ref point0, -127, 1);
            Point point21 = NewPoint(ref point0, -59, 16);
            Point point22 = NewCharPoint(ref point0, -26, 6);
            Point point23 = NewCharPoint(startPt, -9, 11);
            Point point24 = startPt;
            // The 25 points are one start point plus eight groups of three, the 3n+1 layout of
            // chained cubic Bezier curves.
            return new Point[] { firstPoint, point1, point2, point3, point4, point5, point6, point7, point8, point9,
                point10, point11, point12, point13, point14, point15, point16, point17, point18, point19, point20,
                point21, point22, point23, point24};
        }
        #endregion
    }
}
