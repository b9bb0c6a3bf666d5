using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using CR_ContinuousTesting.UI.View.CodeView;

namespace CR_ContinuousTesting
{
    /// <summary>
    /// The code view's font and the foreground of each token category registered with it; other categories take
    /// the default foreground.
    /// </summary>
    public class TextClassificationFormatMap : ITextClassificationFormatMap
    {
        readonly Dictionary<string, TextRunProperties> properties = new Dictionary<string, TextRunProperties>();

        public TextClassificationFormatMap()
        {
            DefaultFontFamilyName = "Consolas";
            DefaultFontSize = 13;
            DefaultTypeface = new Typeface(new FontFamily(DefaultFontFamilyName), FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);
            DefaultForegroundBrush = Brushes.Black;
            DefaultBackgroundBrush = Brushes.White;
        }

        public Typeface DefaultTypeface { get; private set; }
        public string DefaultFontFamilyName { get; private set; }
        public double DefaultFontSize { get; private set; }
        public Brush DefaultForegroundBrush { get; private set; }
        public Brush DefaultBackgroundBrush { get; private set; }
        public double DefaultLineHeight { get { return DefaultFontSize * DefaultTypeface.FontFamily.LineSpacing; } }

        public TextRunProperties GetTextRunProperties(string classificationType)
        {
            TextRunProperties result;
            if (classificationType != null && properties.TryGetValue(classificationType, out result))
                return result;
            return new GenericTextRunProperties(DefaultTypeface, DefaultFontSize, DefaultForegroundBrush, null);
        }
        public void RegisterTextRunProperties(string classificationType, Color foregroundColor)
        {
            properties[classificationType] = new GenericTextRunProperties(DefaultTypeface, DefaultFontSize, new SolidColorBrush(foregroundColor), null);
        }
    }
}
