/*
 * Describes one styled piece of text: its string, background and foreground brushes, and font
 * family, size, style and weight. CreateInline builds a WPF Inline from it for display.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace DevExpress.CodeRush.Intellisense {
    public interface ITextPart {
        Brush Background { get; set; }
        FontFamily FontFamily { get; set; }
        double FontSize { get; set; }
        FontStyle FontStyle { get; set; }
        FontWeight FontWeight { get; set; }
        Brush ForegroundBrush { get; set; }
        Inline CreateInline();
        string Text { get; set; }
    }
}
