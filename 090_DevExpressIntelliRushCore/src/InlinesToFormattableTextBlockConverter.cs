/*
 * Multi-value converter that builds a FormattableTextBlock from the first bound value, which may
 * be Inline elements or strings; each string becomes one Run. When the second value is an
 * IIntellisenseUIContext, it supplies the completion text run properties applied to the block.
 * Missing or unrecognised input yields an empty plain TextBlock rather than a
 * FormattableTextBlock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media.TextFormatting;

namespace DevExpress.IntelliRush.Core
{
    public class InlinesToFormattableTextBlockConverter : IMultiValueConverter
    {
        public object Convert(object[] values, System.Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            if (values == null || values.Length == 0)
            {                
                return new TextBlock();
            }

            var inlines = values[0] as IEnumerable<Inline>;
            if(inlines == null)
            {
                var strs = values[0] as IEnumerable<string>;
                // An empty string sequence counts as no input, so it ends in the plain TextBlock
                // below.
                if(strs != null && strs.Any())
                {
                    // Select is lazy, so the Run objects are only created when AddRange enumerates
                    // the sequence.
                    inlines = strs.Select(x => new Run(x));
                }
            }

            if (inlines == null)
            {               
                return new TextBlock();
            }
            
            TextRunProperties runProps = null;
            if (values.Length > 1)
            {
                var uiContext = values[1] as IIntellisenseUIContext;
                if (uiContext != null)
                {
                    runProps = uiContext.CompletionPresenterStyle.CompletionTextRunProperties;
                }
            }


            var textBlock = new FormattableTextBlock();

            // runProps stays null when there is no second value or it is of another type.
            textBlock.TextRunProperties = runProps;
            textBlock.Inlines.AddRange(inlines);

            return textBlock;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
