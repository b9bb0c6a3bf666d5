/*
 * Supplies the editor's default typeface, font, line height and colors, plus text run properties
 * per classification type, which can be registered with a foreground color.
 */
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
namespace CR_ContinuousTesting
{
    public interface ITextClassificationFormatMap
    {
        Typeface DefaultTypeface { get; }
        string DefaultFontFamilyName { get; }
        double DefaultFontSize { get; }
        Brush DefaultForegroundBrush { get; }
        Brush DefaultBackgroundBrush { get; }

        TextRunProperties GetTextRunProperties(string classificationType);
        void RegisterTextRunProperties(string classificationType, Color foregroundColor);
        double DefaultLineHeight { get; }
    }
}
