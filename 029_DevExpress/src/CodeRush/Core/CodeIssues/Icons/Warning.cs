/*
 * Draws the warning issue icon. It fills and outlines the base class's triangle, then draws the
 * paths from GetBangTop and GetBangDot in white on top of it. Each path is built as cubic Béziers
 * from cumulative scaled offsets that start at _StartPoint. Because it draws only through Fill and
 * Outline, it depends on Draw having first set the graphics, start point and scale.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
namespace DevExpress.CodeRush.Core.CodeIssues.Icons
{
    public class Warning : IssueIcon
    {
        public override void DrawElements()
        {
            Color strokeColor = Color.FromArgb(84, 45, 0);

            using (GraphicsPath triangle = GetTriangle())
            {
                Fill(triangle, Color.FromArgb(242, 136, 0));
                // This outline colour has the same ARGB value as strokeColor, written out
                // directly.
                Outline(triangle, Color.FromArgb(84, 45, 0));
            }

            using (GraphicsPath bangTop = GetBangTop())
            {
                Fill(bangTop, Color.White);
                Outline(bangTop, strokeColor);
            }

            using (GraphicsPath bangDot = GetBangDot())
            {
                Fill(bangDot, Color.White);
                Outline(bangDot, strokeColor);
            }
        }

        /// <summary>
        /// The 19 points are the start point plus six segments. The first delta places the start at
        /// _StartPoint plus (100.6016, 56) at scale 1, or about (50.3, 28) in a 105 by 105
        /// rectangle, where the scale is 0.5. Because the tenth and eleventh deltas are both (0,
        /// 0), the third segment ends on its second control point and the fourth segment's first
        /// control point sits on that same spot.
        /// </summary>
        private GraphicsPath GetBangTop()
        {
            PointF point = _StartPoint;

            var points = new[] {
                NewPoint(ref point, 100.6016, 56), 
                NewPoint(ref point, 10.94145, -0.4488983), 
                NewPoint(ref point, 7.723213, 6.523319), 
                NewPoint(ref point, -0.07872772, 6.175579), 
                NewPoint(ref point, -0.277626, 21.771), 
                NewPoint(ref point, -10.86626, 18.30009), 
                NewPoint(ref point, -1.348305, 25.6789), 
                NewPoint(ref point, -0.1770935, 3.371902), 
                NewPoint(ref point, -5.611969, -0.6219025), 
                NewPoint(ref point, 0, 0), 
                NewPoint(ref point, 0, 0), 
                NewPoint(ref point, -6.228889, 0.5110931), 
                NewPoint(ref point, -0.169548, -3.261093), 
                NewPoint(ref point, -1.294479, -24.8969), 
                NewPoint(ref point, -12.78957, -23.0955), 
                NewPoint(ref point, 0.3731079, -17.7576), 
                NewPoint(ref point, 0.1369324, -6.51717), 
                NewPoint(ref point, 8.744881, -5.828609), 
                NewPoint(ref point, 10.92287, 0.09577942)
            };

            var graphicsPath = new GraphicsPath();
            graphicsPath.AddBeziers(points);
            return graphicsPath;
        }

        /// <summary>
        /// Ten points give three segments. Starting again from a copy of _StartPoint keeps this
        /// path independent of GetBangTop; at scale 1 the first delta places it at (99.89841, 142).
        /// </summary>
        private GraphicsPath GetBangDot()
        {
            PointF point = _StartPoint;

            var points = new[] {
                NewPoint(ref point, 99.89841, 142), 
                NewPoint(ref point, 14.73135, 0), 
                NewPoint(ref point, 7.365639, 15.78342), 
                NewPoint(ref point, -7.365639, 9.01918), 
                NewPoint(ref point, -7.365517, 9.019089), 
                NewPoint(ref point, -13.83832, -0.9290619), 
                NewPoint(ref point, -7.645073, -8.090027), 
                NewPoint(ref point, -7.645073, -8.090118), 
                NewPoint(ref point, 5.944595, -16.52811), 
                NewPoint(ref point, 15.81803, -0.1843719)
            };
            var graphicsPath = new GraphicsPath();
            graphicsPath.AddBeziers(points);
            return graphicsPath;
        }
    }
}
