/*
 * Builds three nested rounded outlines for a code border and a clipping rectangle, all recomputed
 * whenever the render size changes. The same corner-rounded path is generated with offsets 2, 1
 * and 0, pushing the left, right and bottom sides and the top line outward by that many units and
 * widening the corner radius. Each result is stored in a notifying property so XAML bindings pick
 * up the new geometry.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DevExpress.CodeRush.DebugVisualizer.UI {
    public partial class CodeBorder : UserControl, INotifyPropertyChanged {

        /// <summary>
        /// One shared args instance per property, reused for every notification.
        /// </summary>
        static PropertyChangedEventArgs outerGeometryChanged = new PropertyChangedEventArgs(nameof(OuterGeometry));
        static PropertyChangedEventArgs middleGeomentryChanged = new PropertyChangedEventArgs(nameof(MiddleGeometry));
        static PropertyChangedEventArgs innerGeomentryChanged = new PropertyChangedEventArgs(nameof(InnerGeometry));
        static PropertyChangedEventArgs clipRectChanged = new PropertyChangedEventArgs(nameof(ClipRect));

        /// <summary>
        /// Outer, middle and inner paths come from offsets 2, 1 and 0 respectively.
        /// </summary>
        PathGeometry outerGeometry;
        PathGeometry middleGeometry;
        PathGeometry innerGeometry;
        Rect clipRect;

        public CodeBorder() {
            InitializeComponent();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(PropertyChangedEventArgs e) {
            PropertyChanged?.Invoke(this, e);
        }

        public PathGeometry OuterGeometry {
            get { return outerGeometry; }
            set {
                outerGeometry = value;
                OnPropertyChanged(outerGeometryChanged);
            }
        }
        public PathGeometry MiddleGeometry {
            get { return middleGeometry; }
            set {
                middleGeometry = value;
                OnPropertyChanged(middleGeomentryChanged);
            }
        }
        public PathGeometry InnerGeometry {
            get { return innerGeometry; }
            set {
                innerGeometry = value;
                OnPropertyChanged(innerGeomentryChanged);
            }
        }

        public Rect ClipRect {
            get { return clipRect; }
            set {
                // Skips equal rectangles, so an unchanged size raises no ClipRect notification;
                // the geometry setters always notify.
                if(ClipRect == value)
                    return;
                clipRect = value;
                OnPropertyChanged(clipRectChanged);
            }
        }

        /// <summary>
        /// All three figures are closed and built from the same NewSize, so they stay concentric.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo) {
            var segments1 = CalculateSegments(sizeInfo.NewSize, 2);
            var startPoint1 = CalculateStartPoint(sizeInfo.NewSize, 2);
            OuterGeometry = new PathGeometry(new[] { new PathFigure(startPoint1, segments1, true) });

            var segments2 = CalculateSegments(sizeInfo.NewSize, 1);
            var startPoint2 = CalculateStartPoint(sizeInfo.NewSize, 1);
            MiddleGeometry = new PathGeometry(new[] { new PathFigure(startPoint2, segments2, true) });

            var segments3 = CalculateSegments(sizeInfo.NewSize, 0);
            var startPoint3 = CalculateStartPoint(sizeInfo.NewSize, 0);
            InnerGeometry = new PathGeometry(new[] { new PathFigure(startPoint3, segments3, true) });

            ClipRect = CalculateClipRect(sizeInfo.NewSize);

            base.OnRenderSizeChanged(sizeInfo);
        }

        /// <summary>
        /// For a 100 by 20 size and offset 2: start (-2.5, 21.5), line to (-2.5, 4), arc radius 6
        /// to (2.5, -1.5), line to (97, -1.5), arc to (102, 4), down to (102, 21.5), back to (-2.5,
        /// 21.5).
        /// </summary>
        public static PathSegmentCollection CalculateSegments(Size size, int offset) {
            double topPos = 0.5;
            double leftPos = -0.5 - offset;
            double topPos2 = 1;
            // The straight sides start 4 units from the top at every offset; only the top line
            // moves up by the offset.
            double bottomPos = topPos + 3.5;
            double topAdjust = topPos2 - 3;

            // Adding offset back to leftPos keeps the left arc's end at x 2.5 for every offset,
            // just as topRight stays at width minus 3.
            var topLeft = new Point(leftPos + offset + 3, topPos - offset);
            var bottomLeft = new Point(leftPos, bottomPos);
            var leftBottom = new Point(leftPos, size.Height - 0.5 + offset);

            var topRight = new Point(size.Width - 1 + topAdjust, topPos - offset);
            var bottomRight = new Point(size.Width - 1 + topPos2 + offset, bottomPos);
            var rightBottom = new Point(size.Width - 1 + topPos2 + offset, size.Height - 0.5 + offset);

            // The radius grows with the offset, so outer corners curve more widely around the
            // inner ones.
            var size2 = new Size(4 + offset, 4 + offset);

            // Unlike the background path, these segments are stroked, so each figure draws its
            // outline.
            return new PathSegmentCollection(6) {
                new LineSegment(bottomLeft, true),
                new ArcSegment(
                    topLeft,
                    size2,
                    0,
                    false,
                    SweepDirection.Clockwise,
                    true),
                new LineSegment(topRight, true),
                new ArcSegment(
                    bottomRight,
                    size2,
                    0,
                    false,
                    SweepDirection.Clockwise,
                    true),
                new LineSegment(rightBottom, true),
                new LineSegment(leftBottom, true),
            };
        }

        /// <summary>
        /// Matches the final point of CalculateSegments for the same offset, so closing the figure
        /// adds no extra edge.
        /// </summary>
        public static Point CalculateStartPoint(Size size, int offset) {
            double left = -0.5 - offset;
            double bottom = size.Height - 0.5 + offset;
            var leftBottom = new Point(left, bottom);
            return leftBottom;
        }

        /// <summary>
        /// For 100 by 20 it gives x -4 to 104 and y 0 to 24: the left, right and bottom of the
        /// offset-2 outline fall inside, but its top at y -1.5 lies above it.
        /// </summary>
        public static Rect CalculateClipRect(Size size) {
            return new Rect(-4, 0, size.Width + 8, size.Height + 4);
        }

    }

}
