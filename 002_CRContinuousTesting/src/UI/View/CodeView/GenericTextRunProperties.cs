using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;

namespace CR_ContinuousTesting.UI.View.CodeView
{
    /// <summary>
    /// The run properties of a piece of code in the code view: typeface, size and brushes, copied from other
    /// properties where a run takes another background.
    /// </summary>
    public class GenericTextRunProperties : TextRunProperties
    {
        Typeface typeface;
        double size;
        Brush foreground;
        Brush background;

        public GenericTextRunProperties(Typeface typeface, double size, Brush foreground, Brush background)
        {
            this.typeface = typeface;
            this.size = size;
            this.foreground = foreground;
            this.background = background;
        }
        public GenericTextRunProperties(TextRunProperties source)
            : this(source.Typeface, source.FontRenderingEmSize, source.ForegroundBrush, source.BackgroundBrush)
        {
        }

        public void SetBackgroundBrush(Brush brush)
        {
            background = brush;
        }

        public override Typeface Typeface { get { return typeface; } }
        public override double FontRenderingEmSize { get { return size; } }
        public override double FontHintingEmSize { get { return size; } }
        public override TextDecorationCollection TextDecorations { get { return null; } }
        public override Brush ForegroundBrush { get { return foreground; } }
        public override Brush BackgroundBrush { get { return background; } }
        public override CultureInfo CultureInfo { get { return CultureInfo.InvariantCulture; } }
        public override TextEffectCollection TextEffects { get { return null; } }
    }
}
