/*
 * Wraps a source location view model's location text in square brackets, so text X displays as
 * "[X]". Any other value becomes an empty string, and converting back always returns null.
 */
using DevExpress.CodeRush.Foundation.References.ViewModels;
using System;
using System.Windows.Data;
using System.Globalization;

namespace DevExpress.CodeRush.References.UI
{
    public class LocationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var location = value as ISourceLocationViewModel;
            if (location == null)
                return "";
            return string.Format("[{0}]", location.GetLocationText());            
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
