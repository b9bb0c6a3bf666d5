/*
 * Formats a location parent's count, so a parent with 3 locations shows "(ref:3)". Any other
 * value, including null, becomes an empty string, and converting back always returns null.
 */
using DevExpress.CodeRush.Foundation.References.ViewModels;
using System;
using System.Windows.Data;
using System.Globalization;

namespace DevExpress.CodeRush.References.UI
{
    public class ChildCountConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var parent = value as ILocationParentViewModel;
            if (parent == null)
                return "";
            return string.Format("(ref:{0})", parent.LocationsCount.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
