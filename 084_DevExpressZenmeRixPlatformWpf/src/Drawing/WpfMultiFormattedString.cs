/*
 * Accumulates differently formatted pieces of text into one WPF TextBlock, which callers read from
 * the TextBlock property. Each Append adds one inline: a Run with a font, a size and a color-bound
 * brush. The Run can be struck through and wrapped in Bold, Italic or Underline spans.
 */
using System.Windows.Controls;
using System.Windows.Media;

using DevExpress.ZenmeRix.Platform.Drawing;


namespace DevExpress.ZenmeRix.Platform.Wpf.Drawing
{
    class WpfMultiFormattedString : IMultiFormattedString
    {
        private TextBlock _TextBlock;

        public WpfMultiFormattedString()
        {
            _TextBlock = new TextBlock();
        }

        public TextBlock TextBlock
        {
            get { return _TextBlock; }
        }

        public void Append(string text, string fontName, double emSize, FontStyle style, ColorProperty foregroundColor)
        {
            System.Windows.Media.Brush brush = CreateWpfSolidBrush(foregroundColor);
            System.Windows.Documents.Inline inline = new System.Windows.Documents.Run(text);

            inline.FontFamily = new System.Windows.Media.FontFamily(fontName);
            // Converts points to device-independent units at 4/3, so 9 gives 12.
            inline.FontSize = (4.0 / 3.0) * emSize;
            inline.Foreground = brush;

            if(style.HasFlag(FontStyle.Strikeout))
            {
                // Strikeout is set on the Run itself, so it survives the span wrapping that
                // follows.
                inline.TextDecorations = new System.Windows.TextDecorationCollection(1);
                System.Windows.TextDecoration deco = new System.Windows.TextDecoration();
                deco.Location = System.Windows.TextDecorationLocation.Strikethrough;
                inline.TextDecorations.Add(deco);
            }

            // Each wrap nests the previous inline, so with all three flags Underline is outermost
            // and Bold is innermost around the Run.
            if (style.HasFlag(FontStyle.Bold))
                inline = new System.Windows.Documents.Bold(inline);

            if (style.HasFlag(FontStyle.Italic))
                inline = new System.Windows.Documents.Italic(inline);

            if (style.HasFlag(FontStyle.Underline))
                inline = new System.Windows.Documents.Underline(inline);

            _TextBlock.Inlines.Add(inline);
        }

        private System.Windows.Media.SolidColorBrush CreateWpfSolidBrush(ColorProperty color)
        {
            // Black is the starting color and remains when the ColorProperty is null, because
            // BindProperty then returns without registering.
            System.Windows.Media.SolidColorBrush result = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
            BindProperty<System.Windows.Media.Color>(color, result, System.Windows.Media.SolidColorBrush.ColorProperty);
            return result;
        }

        private void BindProperty<TWpfType>(Property property, System.Windows.DependencyObject wpfObject, System.Windows.DependencyProperty wpfProperty)
        {
            if (property == null)
                return;

            // Passes the property and the WPF target to WpfPropertyValueProvider typed by
            // TWpfType.
            WpfPropertyValueProvider<TWpfType>.Register(property, wpfObject, wpfProperty);
        }
    }
}
