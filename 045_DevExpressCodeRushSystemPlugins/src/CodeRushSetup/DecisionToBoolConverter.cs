/*
 * Value converters that bind Decision flags to check boxes, radio buttons and visibility. Convert
 * tests whether the flag name given as the converter parameter appears in the Decision's text.
 * ConvertBack parses the parameter into a Decision. The flags variant instead toggles that flag in
 * the value it last converted.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Data;
using System.Windows;

namespace DevExpress.CodeRush.SystemPlugins.CodeRushSetup {
	public class DecisionToBoolConverter : IValueConverter {
		public virtual object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			if ((!(value is Decision)) || (!(parameter is string))) {
				return false;
			}
			// A flags enum formats as comma-separated names, so Action1|Skip becomes "Action1,
			// Skip" and a parameter of "Skip" yields true.
			return value.ToString().Contains((string)parameter);
		}
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			if ((!(value is bool)) || (!(parameter is string))) {
				return Decision.None;
			}
			// The incoming bool is not consulted: the result is the Decision named by the
			// parameter. That name must parse as a Decision, or Enum.Parse throws.
			return (Decision)Enum.Parse(typeof(Decision), (string)parameter);
		}
	}
	public class DecisionToBoolConverterWithFlags : IValueConverter {
		private Decision localValue;
		public virtual object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			if ((!(value is Decision)) || (!(parameter is string))) {
				return false;
			}
			localValue = (Decision)value;
			return value.ToString().Contains((string)parameter);
		}
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			if ((!(value is bool)) || (!(parameter is string))) {
				return Decision.None;
			}
			// XOR toggles the parameter's flag in the value last seen by Convert on this converter
			// instance. After converting Action1 (1), a parameter of "Skip" gives 1 ^ 4 = 5,
			// Action1|Skip; a second toggle clears it again.
			localValue ^= (Decision)Enum.Parse(typeof(Decision), (string)parameter);
			return localValue;
		}
	}
	public class DecisionToVisibilityConverter : DecisionToBoolConverter {
		public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			bool isVisible = (bool)base.Convert(value, targetType, parameter, culture);
			// Hidden rather than Collapsed, so the element keeps its layout space.
			return isVisible ? Visibility.Visible : Visibility.Hidden;
		}
	}
}
