/*
 * Immutable holder for the picker's line color, fill color and fill opacity. The adornment model
 * later turns the two colors into brushes.
 */
using System.Windows.Media;

namespace DevExpress.CodeRush.VisualizePlugins.TargetPicker {
    public class TargetPickerAppearance {
        public TargetPickerAppearance(Color lineColor, Color fillColor, double fillOpacity) {
            LineColor = lineColor;
            FillColor = fillColor;
            FillOpacity = fillOpacity;
        }
        public Color LineColor { get; }
        public Color FillColor { get; }
        public double FillOpacity { get; }
    }
}
