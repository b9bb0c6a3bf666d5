/*
 * WPF converter that binds an enum to radio-style booleans. It is true when the value equals the
 * parameter; checking writes the parameter back, and unchecking leaves the source untouched.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace DevExpress.CodeRush.VisualizePlugins.StructuralHighlighting.Options {
	public class EnumToBooleanConverter : IValueConverter {
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			return value.Equals(parameter);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			return value.Equals(true) ? parameter : Binding.DoNothing;
		}
	}
}
