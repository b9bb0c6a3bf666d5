/*
 * Builds the outline for a code background: a rectangle whose top corners are rounded with radius
 * 4 and whose other edges sit on half-pixel positions. Each render size change rebuilds the figure
 * from the new size and raises Geometry changed so the XAML binding redraws. CalculateStartPoint
 * gives the bottom-left corner that CalculateSegments's path returns to.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DevExpress.CodeRush.DebugVisualizer.UI {
    public partial class CodeBackground : UserControl, INotifyPropertyChanged {

        /// <summary>
        /// Reused for every Geometry notification.
        /// </summary>
        private static PropertyChangedEventArgs geometryChanged = new PropertyChangedEventArgs(nameof(Geometry));

        PathGeometry geometry;

        public CodeBackground() {
            InitializeComponent();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(PropertyChangedEventArgs e) {
            PropertyChanged?.Invoke(this, e);
        }

        public PathGeometry Geometry {
            get { return geometry; }
            set {
                geometry = value;
                OnPropertyChanged(geometryChanged);
            }
        }

        /// <summary>
        /// The figure is closed, so its last segment joining back to the start completes the shape.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo) {
            var segments = CalculateSegments(sizeInfo.NewSize);
            var startPoint = CalculateStartPoint(sizeInfo.NewSize);
            Geometry = new PathGeometry(new[] { new PathFigure(startPoint, segments, true) });
            base.OnRenderSizeChanged(sizeInfo);
        }

        /// <summary>
        /// For a 100 by 20 size: start (-0.5, 19.5), line up to (-0.5, 4), arc to (2.5, 0.5), line
        /// to (97, 0.5), arc to (100, 4), down to (100, 19.5), back to (-0.5, 19.5).
        /// </summary>
        public static PathSegmentCollection CalculateSegments(Size size) {
            double topPos = 0.5;
            double leftAdjust = -0.5;
            double bottomAdjust = 1;
            // The straight sides run from 3.5 below the top line down to the bottom, leaving room
            // for the corner arcs.
            double bottomPos = topPos + 3.5;
            double topAdjust = bottomAdjust - 3;

            var topLeft = new Point(leftAdjust + 3, topPos);
            var bottomLeft = new Point(leftAdjust, bottomPos);
            var leftBottom = new Point(leftAdjust, size.Height - 0.5);

            var topRight = new Point(size.Width - 1 + topAdjust, topPos);
            var bottomRight = new Point(size.Width - 1 + bottomAdjust, bottomPos);
            var rightBottom = new Point(size.Width - 1 + bottomAdjust, size.Height - 0.5);

            var size2 = new Size(4, 4);

            // Every segment has isStroked false, so the path gives a fill shape with no outline of
            // its own.
            return new PathSegmentCollection(6) {
                new LineSegment(bottomLeft, false),
                new ArcSegment(
                    topLeft,
                    size2,
                    0,
                    false,
                    SweepDirection.Clockwise,
                    false),
                new LineSegment(topRight, false),
                new ArcSegment(
                    bottomRight,
                    size2,
                    0,
                    false,
                    SweepDirection.Clockwise,
                    false),
                new LineSegment(rightBottom, false),
                new LineSegment(leftBottom, false),
            };
        }

        /// <summary>
        /// Must match the last point of CalculateSegments so the closed figure has no extra edge.
        /// </summary>
        public static Point CalculateStartPoint(Size size) {
            double left = -0.5;
            double bottom = size.Height - 0.5;
            var leftBottom = new Point(left, bottom);
            return leftBottom;
        }
    }

}
