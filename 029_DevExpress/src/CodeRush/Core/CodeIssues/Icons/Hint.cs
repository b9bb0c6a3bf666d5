/*
 * Draws the hint issue icon on top of the IssueIcon base. Within one Draw call it fills and
 * outlines a circle, then the path from GetBaseI, then the path from GetDotI, with each later
 * shape painted over the earlier ones. Both private methods build cubic Bézier paths from relative
 * offsets, so every coordinate follows from _StartPoint and the scale that Draw set.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
namespace DevExpress.CodeRush.Core.CodeIssues.Icons
{
    public class Hint : IssueIcon
    {
        public override void DrawElements()
        {
            Color strokeColor = Color.FromArgb(20, 46, 136);

            using (GraphicsPath circle = GetCircle())
            {
                // Fill comes before Outline so that the stroke stays visible on top of the fill's
                // edge.
                Fill(circle, Color.FromArgb(92, 123, 230));
                Outline(circle, strokeColor);
            }

            using (GraphicsPath baseI = GetBaseI())
            {
                Fill(baseI, Color.White);
                Outline(baseI, strokeColor);
            }

            using (GraphicsPath dotI = GetDotI())
            {
                Fill(dotI, Color.White);
                Outline(dotI, strokeColor);
            }
        }

        /// <summary>
        /// Each NewPoint call moves point by its scaled delta and returns the moved point, so the
        /// entries are cumulative. In a 210 by 210 rectangle the scale is 1 and the first point is
        /// _StartPoint plus (98.43884, 73.34898); a 21 by 21 rectangle scales that to about (9.84,
        /// 7.33). The 19 points are one start point plus six three-point segments, the 3n+1 count
        /// that AddBeziers takes.
        /// </summary>
        private GraphicsPath GetBaseI()
        {
            PointF point = _StartPoint;

            // A (0, 0) delta repeats the previous point. In the second and fifth segments both
            // control points then sit on the endpoints, which makes those two segments straight
            // lines.
            var points = new[] {
                NewPoint(ref point, 98.43884, 73.34898), 
                NewPoint(ref point, 11.46077, -0.4672852), 
                NewPoint(ref point, 7.497955, 7.844536), 
                NewPoint(ref point, 0.5093536, 6.415413), 
                NewPoint(ref point, 0, 0), 
                NewPoint(ref point, -0.3191528, 74.68856), 
                NewPoint(ref point, 0, 0), 
                NewPoint(ref point, 0, 6.245728), 
                NewPoint(ref point, -7.027138, 5.604935), 
                NewPoint(ref point, -11.80264, 0.3805695), 
                NewPoint(ref point, -11.80264, 0.3805847), 
                NewPoint(ref point, -8.942047, -7.133057), 
                NewPoint(ref point, 0, -5.47876), 
                NewPoint(ref point, 0, 0), 
                NewPoint(ref point, 0.9574432, -74.68856), 
                NewPoint(ref point, 0, 0), 
                NewPoint(ref point, 0.04071808, -6.785049), 
                NewPoint(ref point, 7.986069, -7.107315), 
                NewPoint(ref point, 11.44131, 0.09970093)
            };

            var graphicsPath = new GraphicsPath();
            graphicsPath.AddBeziers(points);
            return graphicsPath;
        }

        /// <summary>
        /// Ten points give one start point and three Bézier segments. Because point starts as a
        /// fresh copy of _StartPoint, this path does not continue from where GetBaseI ended.
        /// </summary>
        private GraphicsPath GetDotI()
        {
            PointF point = _StartPoint;

            var points = new[] {
                NewPoint(ref point, 98.21005, 21.36464), 
                NewPoint(ref point, 17.41016, 0), 
                NewPoint(ref point, 8.704956, 20.26947), 
                NewPoint(ref point, -8.704956, 11.58256), 
                NewPoint(ref point, -8.705093, 11.58255), 
                NewPoint(ref point, -15.95927, 0), 
                NewPoint(ref point, -9.430473, -11.58255), 
                NewPoint(ref point, -9.430473, -11.58256), 
                NewPoint(ref point, 10.15588, -20.26949), 
                NewPoint(ref point, 15.95927, 0.00002288818)
            };

            var graphicsPath = new GraphicsPath();
            graphicsPath.AddBeziers(points);
            return graphicsPath;
        }
    }
}
