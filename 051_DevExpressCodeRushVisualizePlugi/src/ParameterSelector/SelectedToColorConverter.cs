/*
 * Turns a bool selection flag into a brush for WPF bindings. Selected items get an opaque fill,
 * and unselected ones a faint gray that is more visible when the converter parameter is true or
 * the string "True".
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace DevExpress.CodeRush.VisualizePlugins.ParameterSelector {
	public class SelectedToColorConverter : IValueConverter {
		#region IValueConverter Members
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			bool fromAdornment = false;
			if(parameter != null) {
				if(parameter.GetType() == typeof(bool))
					fromAdornment = (bool)parameter;
				else if(parameter.GetType() == typeof(string) && parameter.ToString() == "True")
					fromAdornment = true;
			}
			// value must be a boxed bool; anything else makes this cast throw.
			bool selected = (bool)value;
			Color fillColor = fromAdornment ? Color.FromArgb(80, 120, 120, 120) : Color.FromArgb(1, 120, 120, 120);
			if(selected)
				fillColor = Color.FromArgb(255, 90, 163, 242);
			return new SolidColorBrush(fillColor);
		}
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			return null;
		}
		#endregion
	}
}
