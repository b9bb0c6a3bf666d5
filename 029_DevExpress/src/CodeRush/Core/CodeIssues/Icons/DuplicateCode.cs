/*
 * Draws an issue icon as a circle filled and outlined in one color, then four white shapes over
 * it: two tall Bézier figures and two small ones, with the two shapes of each kind placed 60 units
 * apart horizontally. DrawElements creates, fills, outlines and disposes each path in turn, so
 * later shapes cover earlier ones. GetBaseI and GetDotI each hold their geometry once and take
 * only a horizontal start offset, so the left and right copies differ only in x.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DevExpress.CodeRush.Core.CodeIssues.Icons
{
    public class DuplicateCode : IssueIcon
    {
        public override void DrawElements()
        {
            // The circle is filled and outlined with this same color, and it also borders every
            // white shape.
            Color arrowColor = Color.FromArgb(0x88, 0x06, 0x5c);
            
            using (GraphicsPath circle = GetCircle())
            {
                Fill(circle, arrowColor);
                Outline(circle, arrowColor);
            }

            // Each white shape is filled before it is outlined so its border stays visible; the
            // using block disposes the path after drawing.
            using (GraphicsPath leftBase = GetLeftBaseI())
            {
                Fill(leftBase, Color.White);
                Outline(leftBase, arrowColor);
            }

            using (GraphicsPath rightBase = GetRightBaseI())
            {
                Fill(rightBase, Color.White);
                Outline(rightBase, arrowColor);
            }

            // Drawn after both tall shapes, so wherever they overlap, the smaller shapes paint on
            // top.
            using (GraphicsPath leftDot = GetLeftDotI())
            {
                Fill(leftDot, Color.White);
                Outline(leftDot, arrowColor);
            }

            using (GraphicsPath rightDot = GetRightDotI())
            {
                Fill(rightDot, Color.White);
                Outline(rightDot, arrowColor);
            }

        }

        private GraphicsPath GetLeftBaseI()
        {
            return GetBaseI(68.43884);
        }

        private GraphicsPath GetRightBaseI()
        {
            // 128.43884 − 68.43884 = 60, so the right shape is the left one shifted 60 units along
            // x.
            return GetBaseI(128.43884);
        }

        /// <summary>
        /// startXDelta moves only the horizontal start; the vertical start of 21.36464 and every
        /// later offset are fixed, so both copies have identical outlines.
        /// </summary>
        private GraphicsPath GetBaseI(double startXDelta)
        {
            PointF arrowStart = (PointF)_StartPoint;
            PointF last = NewPoint(ref arrowStart, startXDelta, 21.36464);
            // 19 = 1 + 3 × 6: one start point, then six cubic segments, as AddBeziers requires.
            PointF[] points = new PointF[19]; 
            
            points[0] = last;
            points[1] = NewPoint(ref last, 11.46077, -0.4672852);
            points[2] = NewPoint(ref last, 7.497955, 7.844536);
            points[3] = NewPoint(ref last, 0.5093536, 6.415413);
            points[4] = NewPoint(ref last, 0, 0);
            points[5] = NewPoint(ref last, -0.3191528, 74.68856);
            points[6] = NewPoint(ref last, 0, 0);
            points[7] = NewPoint(ref last, 0, 6.245728);
            points[8] = NewPoint(ref last, -7.027138, 5.604935);
            points[9] = NewPoint(ref last, -11.80264, 0.3805695);
            points[10] = NewPoint(ref last, -11.80264, 0.3805847);
            points[11] = NewPoint(ref last, -8.942047, -7.133057);
            points[12] = NewPoint(ref last, 0, -5.47876);
            points[13] = NewPoint(ref last, 0, 0);
            points[14] = NewPoint(ref last, 0.9574432, -74.68856);
            points[15] = NewPoint(ref last, 0, 0);
            points[16] = NewPoint(ref last, 0.04071808, -6.785049);
            points[17] = NewPoint(ref last, 7.986069, -7.107315);
            points[18] = NewPoint(ref last, 11.44131, 0.09970093);

            var path = new GraphicsPath();
            path.AddBeziers(points);
            return path;
        }       

        private GraphicsPath GetLeftDotI()
        {
            return GetDotI(68.21005);
        }

        private GraphicsPath GetRightDotI()
        {
            // The small shapes use the same 60-unit spacing as the tall ones: 128.21005 − 68.21005
            // = 60.
            return GetDotI(128.21005);
        }

        private GraphicsPath GetDotI(double startXDelta)
        {
            PointF arrowStart = (PointF)_StartPoint;
            PointF last = NewPoint(ref arrowStart, startXDelta, 123.34898);
            // 10 = 1 + 3 × 3, giving three cubic segments; the count must stay one more than a
            // multiple of three.
            PointF[] points = new PointF[10];

            points[0] = last;
            points[1] = NewPoint(ref last, 17.41016, 0);
            points[2] = NewPoint(ref last, 8.704956, 20.26947);
            points[3] = NewPoint(ref last, -8.704956, 11.58256);
            points[4] = NewPoint(ref last, -8.705093, 11.58255);
            points[5] = NewPoint(ref last, -15.95927, 0);
            points[6] = NewPoint(ref last, -9.430473, -11.58255);
            points[7] = NewPoint(ref last, -9.430473, -11.58256);
            points[8] = NewPoint(ref last, 10.15588, -20.26949);
            points[9] = NewPoint(ref last, 15.95927, 2.288818E-05);

            // Like the other builders, returns a new path that DrawElements disposes after
            // painting it.
            var path = new GraphicsPath();
            path.AddBeziers(points);
            return path;
        }       

    }
}
