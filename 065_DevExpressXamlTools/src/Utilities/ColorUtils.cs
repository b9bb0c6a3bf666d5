/*
 * Color helpers for the simplifiers: a summed-channel similarity test, linear ARGB interpolation
 * and extraction of a solid brush's color.
 */
using System;
using System.Windows.Media;

namespace DevExpress.XamlTools.Utilities
{
    internal class ColorUtils
    {
        /// <summary>
        /// Comparison is strict, so with allowedDifference 3 a total of 2 passes and 3 fails, and
        /// an allowedDifference of 0 never passes.
        /// </summary>
        public static bool AreColorsSimilar(Color c1, Color c2, int allowedDifference)
        {
            int difference = Math.Abs(c1.A - c2.A) + Math.Abs(c1.R - c2.R) + Math.Abs(c1.G - c2.G) + Math.Abs(c1.B - c2.B);
            return difference < allowedDifference;
        }

        /// <summary>
        /// Factor 0 gives color1 and factor 1 gives color2. Convert.ToByte rounds ties to even, so
        /// 0 and 255 at 0.5 give 128, and it throws OverflowException for results outside 0..255.
        /// </summary>
        public static Color Blend(Color color1, Color color2, double factor)
        {
            double factor0 = 1 - factor;

            byte A = Convert.ToByte((color1.A * factor0) + (color2.A * factor));
            byte R = Convert.ToByte((color1.R * factor0) + (color2.R * factor));
            byte G = Convert.ToByte((color1.G * factor0) + (color2.G * factor));
            byte B = Convert.ToByte((color1.B * factor0) + (color2.B * factor));

            return Color.FromArgb(A, R, G, B);
        }

        /// <summary>
        /// Only a SolidColorBrush yields a color; any other brush, or null, returns false with
        /// Black.
        /// </summary>
        public static bool GetBrushColor(Brush brush, out Color outColor)
        {
            if (brush is SolidColorBrush)
            {
                outColor = ((SolidColorBrush)brush).Color;
                return true;
            }
            else
            {
                outColor = Colors.Black;
                return false;
            }
        }
    }
}
