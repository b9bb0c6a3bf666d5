using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace DevExpress.CodeRush.Intellisense {
    /// <summary>
    /// A piece of a description or call hint with its text and styling; each CreateInline makes a new inline
    /// (a plain Run unless InlineCreator makes another) carrying the part's styling where it is set.
    /// </summary>
    public class TextPart : ITextPart {
        public TextPart(string text) {
            Text = text;
            FontStyle = FontStyles.Normal;
            FontWeight = FontWeights.Normal;
        }
        public Func<string, Inline> InlineCreator { get; set; }
        public Brush Background { get; set; }
        public FontFamily FontFamily { get; set; }
        public double FontSize { get; set; }
        public FontStyle FontStyle { get; set; }
        public FontWeight FontWeight { get; set; }
        public Brush ForegroundBrush { get; set; }
        public string Text { get; set; }
        public Inline CreateInline() {
            Inline inline = InlineCreator != null ? InlineCreator(Text) : new Run(Text);
            if (Background != null)
                inline.Background = Background;
            if (ForegroundBrush != null)
                inline.Foreground = ForegroundBrush;
            if (FontFamily != null)
                inline.FontFamily = FontFamily;
            if (FontSize > 0)
                inline.FontSize = FontSize;
            inline.FontStyle = FontStyle;
            inline.FontWeight = FontWeight;
            return inline;
        }
        public override string ToString() {
            return Text;
        }
    }
}
