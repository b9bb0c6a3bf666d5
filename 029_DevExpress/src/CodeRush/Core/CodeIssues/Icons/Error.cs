/*
 * Paints an error icon in two layers. DrawElements fills the path from GetCircle red and outlines
 * it dark red, then fills the path from GetX white and outlines it in the same dark red. GetX
 * chains NewPoint calls from a copy of _StartPoint through one running point passed by ref and
 * hands the array to GraphicsPath.AddBeziers. Each path is disposed after painting.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DevExpress.CodeRush.Core.CodeIssues.Icons {
    public class Error : IssueIcon {
        /// <summary>
        /// The X is painted second, so its white fill lands over the red fill where the two
        /// overlap.
        /// </summary>
        public override void DrawElements() {
            Color redCircle = Color.FromArgb(213, 87, 90);
            Color darkRedCircle = Color.FromArgb(116, 30, 31);
            Color white = Color.White;

            // Disposed at the end of the using block, since the circle path is needed only for
            // these two calls.
            using (GraphicsPath drawingPath = GetCircle()) {
                Fill(drawingPath, redCircle);
                Outline(drawingPath, darkRedCircle);
            }

            using (GraphicsPath drawingPath = GetX()) {
                Fill(drawingPath, white);
                Outline(drawingPath, darkRedCircle);
            }
        }

        /// <summary>
        /// 37 points, 3 × 12 + 1, make twelve curves. The many 0, 0 entries hold control or end
        /// positions in the sequence and must stay for the count to hold.
        /// </summary>
        private GraphicsPath GetX() {
            PointF thePoint = (PointF)_StartPoint;

            PointF nextPoint = NewPoint(ref thePoint, 99.5, 78);
            PointF[] bezierPoints ={
                nextPoint,

                NewPoint(ref nextPoint, 0, 0),
                NewPoint(ref nextPoint, 27.5, -26.66667),
                NewPoint(ref nextPoint, 0, 0),
                NewPoint(ref nextPoint, 12.37801, -10.29865),
                NewPoint(ref nextPoint, 18.85649, 20.983),

                NewPoint(ref nextPoint, -11.2345, 10.98232),
                NewPoint(ref nextPoint, 0, 0),
                NewPoint(ref nextPoint, -27, 28),
                NewPoint(ref nextPoint, 0, 0),
                NewPoint(ref nextPoint, 0, 0),
                NewPoint(ref nextPoint, 27.3333, 27.6667),

                NewPoint(ref nextPoint, 0, 0),
                NewPoint(ref nextPoint, 11.5955, 10.47029),
                NewPoint(ref nextPoint, -21.5502, 23.69931),
                NewPoint(ref nextPoint, -10.0453, -10.1696),
                NewPoint(ref nextPoint, 0, 0),
                NewPoint(ref nextPoint, -27.6666, -30),

                NewPoint(ref nextPoint, 0, 0),
                NewPoint(ref nextPoint, 0, 0),
                NewPoint(ref nextPoint, -29.00005, 29),
                NewPoint(ref nextPoint, 0, 0),
                NewPoint(ref nextPoint, -11.39214, 10.0018),
                NewPoint(ref nextPoint, -22.80685, -20.66861),

                NewPoint(ref nextPoint, 11.53233, -11.6666),
                NewPoint(ref nextPoint, 0, 0),
                NewPoint(ref nextPoint, 30.66666, -28.3333),
                NewPoint(ref nextPoint, 0, 0),
                NewPoint(ref nextPoint, 0, 0),
                NewPoint(ref nextPoint, -30.66666, -28.33334),

                NewPoint(ref nextPoint, 0, 0),
                NewPoint(ref nextPoint, -10.98433, -12.86542),
                NewPoint(ref nextPoint, 21.1767, -20.00913),
                NewPoint(ref nextPoint, 12.47429, 11.54123),
                NewPoint(ref nextPoint, 0, 0),
                NewPoint(ref nextPoint, 28.83334, 26.66666),

                NewPoint(ref nextPoint, 0, 0),
            };

            GraphicsPath theGraphicsPath = new GraphicsPath();
            theGraphicsPath.AddBeziers(bezierPoints);
            return theGraphicsPath;
        }
    }
}
