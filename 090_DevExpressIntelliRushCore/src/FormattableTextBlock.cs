using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.TextFormatting;

namespace DevExpress.IntelliRush.Core {
    /// <summary>
    /// A text block that takes its typeface, size, colours and decorations from the editor's text
    /// run properties, so popup text looks like the completion list's text.
    /// </summary>
    public class FormattableTextBlock : TextBlock {
        public static readonly DependencyProperty TextRunPropertiesProperty =
            DependencyProperty.Register("TextRunProperties", typeof(TextRunProperties), typeof(FormattableTextBlock),
                new PropertyMetadata(null, (d, e) => ((FormattableTextBlock)d).ApplyTextRunProperties()));
        public TextRunProperties TextRunProperties {
            get { return (TextRunProperties)GetValue(TextRunPropertiesProperty); }
            set { SetValue(TextRunPropertiesProperty, value); }
        }
        void ApplyTextRunProperties() {
            TextRunProperties properties = TextRunProperties;
            if(properties == null)
                return;
            if(properties.Typeface != null) {
                FontFamily = properties.Typeface.FontFamily;
                FontStyle = properties.Typeface.Style;
                FontWeight = properties.Typeface.Weight;
                FontStretch = properties.Typeface.Stretch;
            }
            if(properties.FontRenderingEmSize > 0)
                FontSize = properties.FontRenderingEmSize;
            if(properties.ForegroundBrush != null)
                Foreground = properties.ForegroundBrush;
            if(properties.BackgroundBrush != null)
                Background = properties.BackgroundBrush;
            if(properties.TextDecorations != null)
                TextDecorations = properties.TextDecorations;
        }
    }
}
