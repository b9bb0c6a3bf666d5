using System.Drawing;
using System.Drawing.Drawing2D;
namespace DevExpress.CodeRush.Core.CodeIssues.Icons
{
    /// <summary>
    /// Draws a code smell mark: an amber circle with three white wavy lines rising in it, on the
    /// same 200-unit design grid as the other issue icons.
    /// </summary>
    public class CodeSmell : IssueIcon
    {
        public override void DrawElements()
        {
            Color strokeColor = Color.FromArgb(120, 72, 0);

            using (GraphicsPath circle = GetCircle())
            {
                Fill(circle, Color.FromArgb(235, 160, 40));
                Outline(circle, strokeColor);
            }

            // The three lines stand 45 units apart around the circle's centre at x = 100.
            for (int i = -1; i <= 1; i++)
            {
                using (GraphicsPath wave = GetWave(100 + i * 45))
                    Outline(wave, Color.White);
            }
        }

        /// <summary>
        /// One wavy line from y = 160 up to y = 40: two S-shaped cubic segments, 1 + 3 * 2 points.
        /// </summary>
        private GraphicsPath GetWave(double x)
        {
            PointF point = _StartPoint;
            var points = new[] {
                NewPoint(ref point, x, 160),
                NewPoint(ref point, 20, -20),
                NewPoint(ref point, -40, -20),
                NewPoint(ref point, 20, -20),
                NewPoint(ref point, 20, -20),
                NewPoint(ref point, -40, -20),
                NewPoint(ref point, 20, -20),
            };
            // Each offset is taken from the previous point, so each segment's control points
            // sit 20 units either side of the line's axis.
            var path = new GraphicsPath();
            path.AddBeziers(points);
            return path;
        }
    }
}
