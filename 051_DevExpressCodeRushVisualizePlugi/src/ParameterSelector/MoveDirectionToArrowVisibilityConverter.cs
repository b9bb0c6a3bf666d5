/*
 * WPF converter that shows a move arrow only when a MoveDirection allows movement its way. None,
 * or a value that is not a MoveDirection, collapses it and BothDirections shows it. Otherwise the
 * arrow is visible for LeftOnly by default, or for RightOnly when the parameter asks for reversal.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace DevExpress.CodeRush.VisualizePlugins.ParameterSelector {
    public class MoveDirectionToArrowVisibilityConverter : IValueConverter {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            if (value == null || value.GetType() != typeof(MoveDirection))
                return Visibility.Collapsed;
            bool reverseLogic = false;
            // Reversal is requested by a bool true or the exact string "True"; any other parameter
            // keeps the default logic.
            if (parameter != null) {
                if (parameter.GetType() == typeof(bool))
                    reverseLogic = (bool)parameter;
                else if (parameter.GetType() == typeof(string) && parameter.ToString() == bool.TrueString)
                    reverseLogic = true;
            }
            var dir = (MoveDirection)value;
            if (dir == MoveDirection.None)
                return Visibility.Collapsed;
            if (dir == MoveDirection.BothDirections)
                return Visibility.Visible;
            if (reverseLogic && dir == MoveDirection.RightOnly) return Visibility.Visible;
            if (!reverseLogic && dir == MoveDirection.LeftOnly) return Visibility.Visible;
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            return null;
        }
    }

}
