/*
 * Builds a curved arrow outline as a Bézier path anchored at a source point, for a painter base
 * class that renders the path. The anchor is converted to view coordinates and shifted by the
 * public offsets. It is then translated to the frame location, and a fixed list of relative steps
 * walks from it. The scale values are set from the line height, and IsInverted flips both. Set the
 * offsets and IsInverted before BuildPath runs, or they have no effect.
 */
using System.Drawing.Drawing2D;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Platform.Drawing;
using Point = DevExpress.ZenmeRix.Platform.Drawing.Point;

namespace DevExpress.ZenmeRix.Adornments.Painters {
    public class ReverseArrowPainter : PathAdornmentPainter {
        private bool _IsInverted = false;
        private int _HorizontalOffset;
        private int _VerticalOffset;

        SourcePoint startSourcePoint;
        public ReverseArrowPainter(ViewElementFrameInfo viewInfo, SourcePoint start): base(viewInfo) {
            startSourcePoint = start;
        }

        /// <summary>
        /// The scale is line height over 100, so a 20-pixel line gives 0.2 on both axes; when
        /// inverted, both become -0.2.
        /// </summary>
        private void CalculateScalingValues() {
            HorizontalScale = (float)(LineHeight / 100f);
            VerticalScale = HorizontalScale;
            if (_IsInverted) {
                HorizontalScale = -HorizontalScale;
                VerticalScale = -VerticalScale;
            }
        }

        private Point[] GetArrowPointArray() {
            Point startPoint = GetPoint(startSourcePoint);
            startPoint = startPoint.Offset(_HorizontalOffset, _VerticalOffset);
            startPoint = TranslateToLocation(startPoint);
            CalculateScalingValues();
            Point pointRoot = new Point(startPoint.X, startPoint.Y);
            // NewPoint takes pointRoot by ref and the initializer runs left to right, so each bare
            // pointRoot entry sees the position left by the calls before it. The 19 entries are
            // one start point plus six groups of three, so reordering or dropping entries changes
            // the curve.
            Point[] points = new Point[] {
                pointRoot,
                pointRoot,
                NewPoint(ref pointRoot, -69, 84),
                pointRoot,
                pointRoot,
                NewPoint(ref pointRoot, 0, -56),
                pointRoot,
                NewPoint(ref pointRoot, -98, 0),
                NewPoint(ref pointRoot, -44, 93),
                NewPoint(ref pointRoot, 89, 53),
                NewPoint(ref pointRoot, -163, -66),
                NewPoint(ref pointRoot, 96, -136),
                NewPoint(ref pointRoot, 120, 0),
                pointRoot,
                NewPoint(ref pointRoot, 0, -56),
                pointRoot,
                pointRoot,
                NewPoint(ref pointRoot, 69, 84),
                pointRoot,
            };

            return points;
        }

        protected override void BuildPath(AdornmentGraphicsPath graphicPath) {
            graphicPath.AddBeziers(GetArrowPointArray());
        }
        public bool IsInverted {
            get { return _IsInverted; }
            set { _IsInverted = value; }
        }
        public int HorizontalOffset {
            get { return _HorizontalOffset; }
            set { _HorizontalOffset = value; }
        }
        public int VerticalOffset {
            get { return _VerticalOffset; }
            set { _VerticalOffset = value; }
        }
    }
}
