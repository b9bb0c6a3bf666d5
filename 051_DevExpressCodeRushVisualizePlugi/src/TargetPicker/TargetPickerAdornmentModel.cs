/*
 * Adornment model that turns the picker appearance colors into solid brushes once, at
 * construction. It then hands itself to each visual control it creates, so every control shares
 * the same brushes, opacity and feature name. TargetPicker also uses that feature name when it
 * removes adornments.
 */
using System.Windows;
using System.Windows.Media;
using DevExpress.CodeRush.Foundation.Adornments;
using DevExpress.CodeRush.TextEditor;

namespace DevExpress.CodeRush.VisualizePlugins.TargetPicker {
    public class TargetPickerAdornmentModel : IDocumentAdornmentModel
    {
        public TargetPickerAdornmentModel(string featureName, TargetPickerAppearance appearance) {
            Feature = featureName;
            LineColorBrush = new SolidColorBrush(appearance.LineColor);
            FillColorBrush = new SolidColorBrush(appearance.FillColor);
            FillOpacity = appearance.FillOpacity;
        }
        public FrameworkElement CreateVisualElement(ITextView wpfView, TextViewAdornment viewAdornment) {
            return new TargetPickerControl(this);
        }
        public string Feature { get; }
        public Brush LineColorBrush { get; }
        public Brush FillColorBrush { get; }
        public double FillOpacity { get; }
    }
}
