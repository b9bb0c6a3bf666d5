/*
 * Shows an element only when the bound string is non-empty; null or empty gives Collapsed, which
 * frees its space. Converting back is unsupported.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace DevExpress.CodeRush.SystemPlugins.CodeRushSetup {
	public class NullTextLengthToVisibilityConverter : IValueConverter {
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			return string.IsNullOrEmpty((string)value) ? Visibility.Collapsed : Visibility.Visible;
		}
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			throw new NotSupportedException();
		}
	}
}
