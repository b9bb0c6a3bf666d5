/*
 * Turns syntax-highlighting palette colors into HTML hex color codes.
 */
using System.Drawing;
using DevExpress.CodeRush.UserControls;

namespace CR_DecompilerUI
{
    public static class ColorSettings
    {
        /// <summary>
        /// Each channel becomes two uppercase hex digits and alpha is dropped; for example R=255,
        /// G=0, B=16 gives "#FF0010".
        /// </summary>
        const string STR_HexColorFormat = "#{0:X2}{1:X2}{2:X2}";
        public static string GetColorClause(Color color)
        {
            return string.Format(STR_HexColorFormat, color.R, color.G, color.B);
        }

        public static string GetHtmlColorCode(string categoryName)
        {
            TextPalette palette = SyntaxPainter.GetTextPalette(categoryName);
            return GetColorClause(palette.TextBrush.Color);
        }
    }
}
