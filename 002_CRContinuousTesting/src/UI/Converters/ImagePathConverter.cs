/*
 * One-way WPF converter that turns an image path string into an image through ImageHelper.
 * Compression stays on unless the parameter is the bool false or the exact string "False", and
 * ConvertBack returns null.
 */
using System;
using System.Windows.Data;

namespace CR_ContinuousTesting.UI.Converters {
    public class ImagePathConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            bool compressed = true;
            if(parameter != null && parameter.GetType() == typeof(bool)) {
                compressed = (bool)parameter;
            } else if(parameter != null && parameter.GetType() == typeof(string) && parameter.ToString() == "False") {
                compressed = false;
            }
            return ImageHelper.CreateImage(value as string, compressed);
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            return null;
        }
    }
}
