using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.TextFormatting;

namespace DevExpress.CodeRush.Intellisense.UI {
    /// <summary>
    /// A text block drawn with the editor's text run properties (typeface, size, colours, decorations), so the
    /// hints and the measured widths match the completion list's text.
    /// </summary>
    public class FormattableTextBlock : TextBlock {
        public static readonly DependencyProperty TextRunPropertiesProperty = DependencyProperty.Register("TextRunProperties",
            typeof(TextRunProperties), typeof(FormattableTextBlock), new PropertyMetadata(null, OnTextRunPropertiesChanged));
        public TextRunProperties TextRunProperties {
            get { return (TextRunProperties)GetValue(TextRunPropertiesProperty); }
            set { SetValue(TextRunPropertiesProperty, value); }
        }
        /// <summary>
        /// The first inline that starts below the first line once the text has wrapped; null while it fits on one line.
        /// </summary>
        public Inline GetFirstElementOfSecondLine() {
            Inline first = Inlines.FirstInline;
            if (first == null)
                return null;
            double firstLineTop = first.ContentStart.GetCharacterRect(LogicalDirection.Forward).Top;
            foreach (Inline inline in Inlines)
                if (inline.ContentStart.GetCharacterRect(LogicalDirection.Forward).Top > firstLineTop)
                    return inline;
            return null;
        }
        static void OnTextRunPropertiesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            FormattableTextBlock textBlock = (FormattableTextBlock)d;
            TextRunProperties properties = e.NewValue as TextRunProperties;
            if (properties == null)
                return;
            if (properties.Typeface != null) {
                textBlock.FontFamily = properties.Typeface.FontFamily;
                textBlock.FontStyle = properties.Typeface.Style;
                textBlock.FontWeight = properties.Typeface.Weight;
                textBlock.FontStretch = properties.Typeface.Stretch;
            }
            if (properties.FontRenderingEmSize > 0)
                textBlock.FontSize = properties.FontRenderingEmSize;
            if (properties.ForegroundBrush != null)
                textBlock.Foreground = properties.ForegroundBrush;
            if (properties.BackgroundBrush != null)
                textBlock.Background = properties.BackgroundBrush;
            if (properties.TextDecorations != null)
                textBlock.TextDecorations = properties.TextDecorations;
        }
    }
}
