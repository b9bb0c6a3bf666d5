/*
 * Single-value converter that turns a sequence of Inline elements, or a string, into a
 * FormattableTextBlock. Its text run properties come from a converter parameter that is an
 * IIntellisenseUIContext. Inlines take precedence, and a value that is neither inlines nor a
 * string becomes an empty text.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media.TextFormatting;

namespace DevExpress.IntelliRush.Core
{
    public class InlinesToTextBlockConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
                System.Globalization.CultureInfo culture)
        {
            var inlines = value as IEnumerable<Inline>;
            var uiContext = parameter as IIntellisenseUIContext;
            TextRunProperties runProps = null;
            // Without a UI context as parameter, the block is created with null run properties.
            if (uiContext != null)
            {
                runProps = uiContext.CompletionPresenterStyle.CompletionTextRunProperties;
            }
            if (inlines != null)
            {
                var textBlock = new FormattableTextBlock();
                textBlock.TextRunProperties = runProps;
                textBlock.Inlines.AddRange(inlines);
                return textBlock;
            }
            var text = value as string;
            if (text == null)
            {
                text = "";
            }
            return new FormattableTextBlock() { Text = text, TextRunProperties = runProps };
        }

        public object ConvertBack(object value, Type targetType, object parameter,
                System.Globalization.CultureInfo culture)
        {
            // ConvertBack hands the value back unchanged rather than rebuilding inlines or text
            // from it.
            return value;
        }

    }
}
