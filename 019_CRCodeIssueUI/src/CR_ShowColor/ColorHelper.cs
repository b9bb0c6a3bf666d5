using System.Drawing;
using System.Globalization;

namespace CR_ShowColor
{
    /// <summary>
    /// Reads a colour written in hexadecimal: "#rgb", "#rrggbb" or "#aarrggbb",
    /// with or without the '#'.
    /// </summary>
    internal static class ColorHelper
    {
        public static bool GetColorValueHex(string value, out Color color)
        {
            return GetColorValueHex(string.Empty, value, out color);
        }

        /// <summary>
        /// The alpha prefix is put before the digits of the value, e.g. "FF" and "0000ff" give opaque blue.
        /// </summary>
        public static bool GetColorValueHex(string alphaPrefix, string value, out Color color)
        {
            color = Color.Empty;
            if (value == null)
                return false;
            string digits = value.Trim();
            if (digits.StartsWith("#"))
                digits = digits.Substring(1);
            if (digits.Length == 3)
                digits = new string(new[] { digits[0], digits[0], digits[1], digits[1], digits[2], digits[2] });
            digits = (alphaPrefix ?? string.Empty) + digits;
            if (digits.Length == 6)
                digits = "FF" + digits;
            uint argb;
            if (digits.Length != 8 || !uint.TryParse(digits, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out argb))
                return false;
            color = Color.FromArgb(unchecked((int)argb));
            return true;
        }
    }
}
