/*
 * Turns a value adornment rectangle into a frozen, closed path outlining its border. The path
 * starts on the top edge and runs clockwise through the top right, bottom right, bottom left and
 * top left corners. Each corner gets a 2-unit arc or a sharp turn, depending on whether the
 * adornment is expanded on that side and has aligned parents or children. Left-side x coordinates
 * sit at 0.5, and the bottom edge sits one unit above the rectangle's height.
 */
namespace DevExpress.CodeRush.DebugVisualizer.UI.Converters {
    using System;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Markup;
    using System.Windows.Media;

    internal class ValueAdornmentRectToBorderGeometryConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            var location = value as ValueAdornmentRect;
            // Null, or a value of any other type, gives null.
            if(location == null) return null;
            return CalculateBorderGeometry(location);
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            return null;
        }

        private Geometry CalculateBorderGeometry(ValueAdornmentRect location) {
            var borderFigure = new PathFigure(CalculateBorderStartPoint(location), CalculateBorderSegments(location), true);
            var borderGeometry = new PathGeometry(new PathFigure[] { borderFigure });
            // Freezing makes the geometry read-only, which lets WPF share it across threads
            // without copying.
            borderGeometry.Freeze();
            return borderGeometry;
        }

        /// <summary>
        /// Begins just right of the top-left arc when that corner is rounded, so the closing arc
        /// ends on the start point.
        /// </summary>
        private Point CalculateBorderStartPoint(ValueAdornmentRect location) {
            if(RoundTopLeftCorner(location))
                return new Point(2.5, 0);
            return new Point(0.5, 0);
        }

        private PathSegmentCollection CalculateBorderSegments(ValueAdornmentRect location) {
            var borderSegments = new PathSegmentCollection();
            const bool isStroked = true;
            Size radiusXY = new Size(2, 2);
            // The height is reduced by one, e.g. a 20 by 16 rect gives a path spanning x 0.5 to 20
            // and y 0 to 15.
            double borderWidth = location.BorderRect.Width;
            double borderHeight = location.BorderRect.Height - 1;

            // Trace for a 20 by 16 rect with all corners rounded: line to (18,0), arc to (20,2),
            // down to (20,13), arc to (18,15), left to (2.5,15), arc to (0.5,13), up to (0.5,2),
            // then arc back to the start (2.5,0).
            if(RoundTopRightCorner(location)) {
                borderSegments.Add(new LineSegment(new Point(borderWidth - 2, 0), isStroked));
                borderSegments.Add(new ArcSegment(new Point(borderWidth, 2), radiusXY, 0, false, SweepDirection.Clockwise, isStroked));
            }
            else {
                borderSegments.Add(new LineSegment(new Point(borderWidth, 0), isStroked));
            }

            if(RoundBottomRightCorner(location)) {
                borderSegments.Add(new LineSegment(new Point(borderWidth, borderHeight - 2), isStroked));
                borderSegments.Add(new ArcSegment(new Point(borderWidth - 2, borderHeight), radiusXY, 0, false, SweepDirection.Clockwise, isStroked));
            }
            else {
                borderSegments.Add(new LineSegment(new Point(borderWidth, borderHeight), isStroked));
            }

            if(RoundBottomLeftCorner(location)) {
                borderSegments.Add(new LineSegment(new Point(2.5, borderHeight), isStroked));
                borderSegments.Add(new ArcSegment(new Point(0.5, borderHeight - 2), radiusXY, 0, false, SweepDirection.Clockwise, isStroked));
            }
            else {
                borderSegments.Add(new LineSegment(new Point(0.5, borderHeight), isStroked));
            }

            if(RoundTopLeftCorner(location)) {
                borderSegments.Add(new LineSegment(new Point(0.5, 2), isStroked));
                borderSegments.Add(new ArcSegment(new Point(2.5, 0), radiusXY, 0, false, SweepDirection.Clockwise, isStroked));
            }
            else {
                borderSegments.Add(new LineSegment(new Point(0.5, 0), isStroked));
            }

            return borderSegments;
        }

        /// <summary>
        /// Top corners round only when the adornment is expanded toward that side and no parent is
        /// aligned there; bottom corners round whenever no child is aligned on that side.
        /// </summary>
        static bool RoundTopLeftCorner(ValueAdornmentRect location) { return location.IsExpandedLeft && !location.HasLeftAlignedParent; }
        static bool RoundTopRightCorner(ValueAdornmentRect location) { return location.IsExpandedRight && !location.HasRightAlignedParent; }
        static bool RoundBottomLeftCorner(ValueAdornmentRect location) { return !location.HasLeftAlignedChild; }
        static bool RoundBottomRightCorner(ValueAdornmentRect location) { return !location.HasRightAlignedChild; }
    }
}
