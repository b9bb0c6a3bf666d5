/*
 * Combines bound flags into one bool: false when the first value is false, true when the second is
 * true, and otherwise true only if every value from the third on is true.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
namespace DevExpress.CodeRush.Intellisense.UI {
    public class TooltipConverter : IMultiValueConverter {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
            if (values == null || values.Length == 0)
                return false;
            // A missing or null value counts as no bool.
            if (values[0] is bool && !(bool)values[0])
                return false;
            if (values.Length > 1 && values[1] is bool && (bool)values[1])
                return true;
            // The counter skips the first two values, which were decided above; a non-bool or
            // false value from the third on gives false.
            int counter = 0;
            foreach (var value in values) {
                if (counter > 1) {
                    if (!(value is bool) || !(bool)value)
                        return false;
                }
                counter++;
            }
            return true;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }
    }
}
