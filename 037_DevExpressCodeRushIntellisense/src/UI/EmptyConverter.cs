/*
 * Returns the incoming value unchanged in both directions, so a binding using it behaves as one
 * with no converter.
 */
using System;
using System.Globalization;
using System.Windows.Data;
namespace DevExpress.CodeRush.Intellisense.UI {
    public class EmptyConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            return value;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            return value;
        }
    }
}
