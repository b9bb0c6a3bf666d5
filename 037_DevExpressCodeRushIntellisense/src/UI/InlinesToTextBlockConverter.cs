/*
 * Turns bound content into a FormattableTextBlock styled with the text run properties of an
 * optional completion presenter style. The single-value converter takes inline elements or a
 * string and reads the style from the converter parameter; the multi-value one takes inlines or
 * strings from its first value and the style from its second.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using DevExpress.CodeRush.Foundation.CodeCompletion;
using System.Collections.Generic;
using System.Windows.Media.TextFormatting;
namespace DevExpress.CodeRush.Intellisense.UI {
    public class InlinesToTextBlockConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            IEnumerable<Inline> inlines = value as IEnumerable<Inline>;
            ICompletionPresenterStyle presenterStyle = parameter as ICompletionPresenterStyle;
            TextRunProperties textRunProps = null;
            if (presenterStyle != null)
                textRunProps = presenterStyle.TextRunProperties;
            // Inline content takes precedence; any other value that is not a string shows as empty
            // text.
            if (inlines != null) {
                FormattableTextBlock textBlock = new FormattableTextBlock { TextRunProperties = textRunProps };
                textBlock.Inlines.AddRange(inlines);
                return textBlock;
            }
            string text = value as string;
            if (text == null)
                text = "";
            return new FormattableTextBlock { Text = text, TextRunProperties = textRunProps };
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            return value;
        }
    }
    public class InlinesToFormattableTextBlockConverter : IMultiValueConverter {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
            if (values == null || values.Length == 0)
                return new TextBlock();
            IEnumerable<Inline> inlines = values[0] as IEnumerable<Inline>;
            if (inlines == null) {
                // Each string becomes its own Run; an empty or absent sequence falls through to a
                // plain TextBlock.
                IEnumerable<string> parts = values[0] as IEnumerable<string>;
                if (parts != null && parts.Any())
                    inlines = parts.Select(x => new Run(x));
            }
            // Without content the result is a plain TextBlock, which carries no run properties.
            if (inlines == null)
                return new TextBlock();
            TextRunProperties textRunProps = null;
            // The style is optional; without a second value the block gets no run properties.
            if (values.Length > 1) {
                ICompletionPresenterStyle presenterStyle = values[1] as ICompletionPresenterStyle;
                if (presenterStyle != null)
                    textRunProps = presenterStyle.TextRunProperties;
            }
            FormattableTextBlock textBlock = new FormattableTextBlock { TextRunProperties = textRunProps };
            textBlock.Inlines.AddRange(inlines);
            return textBlock;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }
    }
}
