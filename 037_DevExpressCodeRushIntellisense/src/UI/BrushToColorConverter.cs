using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
namespace DevExpress.CodeRush.Intellisense.UI {
    public class BrushToColorConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // Only an exact SolidColorBrush is turned into its Color; any other value, null
            // included, passes through unchanged.
            if (value != null && value.GetType() == typeof(SolidColorBrush)) {
                SolidColorBrush brush = value as SolidColorBrush;
                if (brush != null)
                    return brush.Color;
            }
            return value;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            return value;
        }
    }
}
