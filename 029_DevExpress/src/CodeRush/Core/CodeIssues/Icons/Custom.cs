/*
 * Draws an issue icon as a filled circle with a white figure made of Bézier curves painted over
 * it, both outlined in one dark color. DrawElements builds each GraphicsPath, fills it, outlines
 * it and disposes it before moving to the next, so later shapes paint over earlier ones. The
 * figure's geometry is one chain of cubic Bézier points laid out relative to the inherited
 * _StartPoint.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DevExpress.CodeRush.Core.CodeIssues.Icons
{
    public class Custom : IssueIcon
    {
        public override void DrawElements()
        {
            // One color serves as the outline for both the circle and the white figure, so the two
            // shapes share a border color.
            Color arrowColor = Color.FromArgb(0x38, 0x18, 0x56);
            
            using (GraphicsPath circle = GetCircle())
            {
                // Fill comes before Outline so the stroke is drawn on top of the fill rather than
                // partly covered by it.
                Fill(circle, Color.FromArgb(0x86, 0x37, 0xcd));
                Outline(circle, arrowColor);
            }

            // Drawn after the circle, so the white figure lies over it; the using block disposes
            // the path once it is painted.
            using (GraphicsPath arrow = GetArrow())
            {
                Fill(arrow, Color.White);
                Outline(arrow, arrowColor);
            }
        }

        /// <summary>
        /// Builds the figure as one GraphicsPath of 12 cubic Bézier segments whose points are given
        /// as offset pairs chained from _StartPoint.
        /// </summary>
        private GraphicsPath GetArrow()
        {
            PointF arrowStart = (PointF)_StartPoint;
            // The first anchor uses offset (103, 82) from _StartPoint; each later call passes the
            // running point last by reference together with its own offset pair, so the order of
            // the calls fixes the shape.
            PointF last = NewPoint(ref arrowStart, 103, 82);
            // AddBeziers needs one start point plus three points per segment: 37 = 1 + 3 × 12, so
            // any added or removed point must keep the count one more than a multiple of three.
            PointF[] points = new PointF[37]; 
            
            points[0] = last;
            points[1] = NewPoint(ref last, 0, 0);
            points[2] = NewPoint(ref last, -10.83334, -25.83334);
            points[3] = NewPoint(ref last, 0, 0);
            points[4] = NewPoint(ref last, -6.434776, -16.86956);
            points[5] = NewPoint(ref last, 8.412453, -15.45281);
            points[6] = NewPoint(ref last, 18.68896, 17.32237);
            points[7] = NewPoint(ref last, 0, 0);
            points[8] = NewPoint(ref last, 43.1667, 47.83334);
            points[9] = NewPoint(ref last, 0, 0);
            points[10] = NewPoint(ref last, 7.867203, 7.991096);
            points[11] = NewPoint(ref last, -0.9831085, 5.279503);
            points[12] = NewPoint(ref last, -6.717392, 6.396103);
            points[13] = NewPoint(ref last, 0, 0);
            points[14] = NewPoint(ref last, -43.5, 46.1666);
            points[15] = NewPoint(ref last, 0, 0);
            points[16] = NewPoint(ref last, -20.85459, 17.472);
            points[17] = NewPoint(ref last, -2.724289, -18.30569);
            points[18] = NewPoint(ref last, 2.078835, -6.332901);
            points[19] = NewPoint(ref last, 0, 0);
            points[20] = NewPoint(ref last, 11.83334, -32.6667);
            points[21] = NewPoint(ref last, 0, 0);
            points[22] = NewPoint(ref last, 0, 0);
            points[23] = NewPoint(ref last, -63.66667, 0);
            points[24] = NewPoint(ref last, 0, 0);
            points[25] = NewPoint(ref last, -4.297218, -0.03549957);
            points[26] = NewPoint(ref last, -2.977409, -1.870399);
            points[27] = NewPoint(ref last, -0.5587006, -5.927399);
            points[28] = NewPoint(ref last, 0, 0);
            points[29] = NewPoint(ref last, 0.1666698, -17.6667);
            points[30] = NewPoint(ref last, 0, 0);
            points[31] = NewPoint(ref last, 0.3643093, -5.615501);
            points[32] = NewPoint(ref last, 2.996391, -2.811897);
            points[33] = NewPoint(ref last, 4.13929, 0.4273987);
            points[34] = NewPoint(ref last, 0, 0);
            points[35] = NewPoint(ref last, 63.83334, 0.5);
            points[36] = NewPoint(ref last, 0, 0);

            // The new path goes to the caller, and DrawElements disposes it through its using
            // block.
            var path = new GraphicsPath();
            path.AddBeziers(points);
            return path;
        }       

    }
}
