/*
 * Picks one of two condition icons for a boolean binding value. Both images are held in static
 * fields that every instance shares, so the first converter built loads them and later ones reuse
 * them.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.Wpf;

namespace DevExpress.CodeRush.DebugVisualizer.UI.Converters
{
    class ConditionToIconSourceConverter : IValueConverter
    {
        static System.Windows.Media.ImageSource falseSource;
        static System.Windows.Media.ImageSource trueSource;

        public ConditionToIconSourceConverter()
        {
            try
            {
                // The ?? keeps an image that is already loaded. If loading throws, the exception
                // is logged and swallowed, the field stays null, and Convert then returns null for
                // that state.
                falseSource = falseSource ?? ImageHelper.CreateImage("DebugVisualizer/FalseCondition", true);
                trueSource = trueSource ?? ImageHelper.CreateImage("DebugVisualizer/TrueCondition", true);
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or any non-boolean value gives no image.
            if (!(value is bool))
                return null;

            return ((bool)value) ? trueSource : falseSource;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
