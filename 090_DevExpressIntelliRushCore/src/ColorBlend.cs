/*
 * Blends two colors into a SolidColorBrush for WPF multi-bindings and registers three attached
 * Brush properties that default to transparent and bind two-way by default. Convert gets a Color
 * from each of the first two bound values through GetColor. It then mixes them with BlendColor,
 * using an integer percentage passed as the converter parameter; if only one value yields a color,
 * that color is used unchanged. Convert never reads the attached properties; they only give
 * elements places to hold brushes that bindings can read and write.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace DevExpress.IntelliRush.Core
{
    public class ColorBlend : IMultiValueConverter
    {
        /// <summary>
        /// Each of these three attached properties defaults to Brushes.Transparent and binds
        /// two-way unless a binding sets its own mode.
        /// </summary>
        public static readonly DependencyProperty SharedBrushProperty = DependencyProperty.RegisterAttached("SharedBrush", typeof(Brush), typeof(ColorBlend), new FrameworkPropertyMetadata(Brushes.Transparent, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty CachedBrush1Property = DependencyProperty.RegisterAttached("CachedBrush1", typeof(Brush), typeof(ColorBlend), new FrameworkPropertyMetadata(Brushes.Transparent, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty CachedBrush2Property = DependencyProperty.RegisterAttached("CachedBrush2", typeof(Brush), typeof(ColorBlend), new FrameworkPropertyMetadata(Brushes.Transparent, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Mixes each channel as a weighted integer average, dropping both input alphas and
        /// returning an opaque color. Example: red channels 200 and 100 at 30 percent give (30*200
        /// + 70*100)/100 = 130, and the integer division truncates any fraction.
        /// </summary>
        static Color BlendColor(Color aColor1, Color aColor2, int aPercentOfColor1)
        {
            // Capping at 100 keeps the second color's weight at zero or above when the parameter
            // is larger than 100.
            if (aPercentOfColor1 > 100)
                aPercentOfColor1 = 100;
            int R1 = (int)aColor1.R;
            int G1 = (int)aColor1.G;
            int B1 = (int)aColor1.B;
            int R2 = (int)aColor2.R;
            int G2 = (int)aColor2.G;
            int B2 = (int)aColor2.B;
            int PercentOfColor2 = 100 - aPercentOfColor1;
            return Color.FromArgb(255,
                                    (byte)((aPercentOfColor1 * R1 + PercentOfColor2 * R2) / 100),
                                    (byte)((aPercentOfColor1 * G1 + PercentOfColor2 * G2) / 100),
                                    (byte)((aPercentOfColor1 * B1 + PercentOfColor2 * B2) / 100));
        }

        /// <summary>
        /// Recognises only a SolidColorBrush or a boxed Color; gradient brushes, other brush types
        /// and any other value give null, which Convert treats as no color.
        /// </summary>
        Color? GetColor(object value)
        {
            if (value == null)
                return null;
            if (value.GetType() == typeof(SolidColorBrush))
                return (value as SolidColorBrush).Color;
            if(value.GetType() == typeof(Color))
                return (Color)value;
            return null;
        }

        #region IMultiValueConverter members
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // With fewer than two values nothing can be blended, so the first value, if there is
            // one, is passed through unconverted; a null or empty array gives null.
            if (values == null || values.Length < 2)
            {
                return values != null && values.Length > 0 ? values[0] : null;
            }
            object value1 = values[0];
            object value2 = values[1];
            
            // The percentage must arrive as a boxed int; a string parameter, which is what a plain
            // XAML ConverterParameter supplies, fails this check and the first value is returned
            // as is.
            if (parameter == null || parameter.GetType() != typeof(int))
            {
                return values[0];
            }
            Color? resultingColor = null;

            Color? color1 = GetColor(value1);
            Color? color2 = GetColor(value2);
            
            // When only one side yields a color it is used unblended, so the percentage has no
            // effect in that case.
            if(color1 != null && color2 != null)
            {
                resultingColor = BlendColor(color1.Value, color2.Value, (int)parameter);
            }
            else if(color1 != null)
            {
                resultingColor = color1.Value;
            }
            else if(color2 != null)
            {
                resultingColor = color2.Value;
            }

            // Neither value held a recognisable color, so the binding receives null rather than a
            // brush.
            if(resultingColor == null)
            {
                return null;
            }

            // A new brush is created on every conversion.
            return new SolidColorBrush(resultingColor.Value); 
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion

        #region Attached Properties
        public static object GetSharedBrush(DependencyObject obj)
        {
            return obj.GetValue(SharedBrushProperty);
        }

        public static void SetSharedBrush(DependencyObject obj, Brush value)
        {
            obj.SetValue(SharedBrushProperty, value);
        }

        public static object GetCachedBrush1(DependencyObject obj)
        {
            return obj.GetValue(CachedBrush1Property);
        }

        public static void SetCachedBrush1(DependencyObject obj, Brush value)
        {
            obj.SetValue(CachedBrush1Property, value);
        }

        public static object GetCachedBrush2(DependencyObject obj)
        {
            return obj.GetValue(CachedBrush2Property);
        }

        public static void SetCachedBrush2(DependencyObject obj, Brush value)
        {
            obj.SetValue(CachedBrush2Property, value);
        }
        #endregion
    }
}
