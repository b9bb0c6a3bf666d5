/*
 * Builds a bar-style brush from a coverage fraction, with the covered part on the left and the
 * rest on the right, using colours from the format map when one is bound.
 */
using CR_ContinuousTesting.UI.ViewModel;
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace CR_ContinuousTesting.UI.Converters {
    public class NodeCoverageBackgroundConverter : IMultiValueConverter {
        private const int MAX_VALUE = 100;
        private Brush GetDrawingBrush(double value, IContinuousTestingFormatMap formatMap) {
            // Drawn in a 100 by 100 space that the DrawingBrush stretches to fit; a coverage of
            // 0.35 gives a covered strip from 0 to 35 and an uncovered one from 35 to 100.
            double top = value * MAX_VALUE;
            var drawingGroup = new DrawingGroup();
            Brush coveredBrush = (formatMap != null) ? formatMap.CoveredBrush : Brushes.LightGreen;
            Brush notCoveredBrush = (formatMap != null) ? formatMap.NotCoveredBrush : Brushes.LightGray;
            var rectangle = new GeometryDrawing();
            rectangle.Brush = coveredBrush;
            rectangle.Geometry = new RectangleGeometry(new System.Windows.Rect(0, 0, top, MAX_VALUE));
            drawingGroup.Children.Add(rectangle);
            rectangle = new GeometryDrawing();
            rectangle.Brush = notCoveredBrush;
            rectangle.Geometry = new RectangleGeometry(new System.Windows.Rect(top, 0, MAX_VALUE - top, MAX_VALUE));
            drawingGroup.Children.Add(rectangle);
            return new DrawingBrush() { Drawing = drawingGroup };
        }
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // values[0] must be a CoverageState or the cast throws; when values[1] is not a format
            // map, the brushes fall back to light green and light gray.
            return GetDrawingBrush(((CoverageState)values[0]).Coverage, values[1] as IContinuousTestingFormatMap);
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture) {
            return null;
        }
    }
}
