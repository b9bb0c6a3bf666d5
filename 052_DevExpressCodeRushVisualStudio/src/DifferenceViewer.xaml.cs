/*
 * Two one-way WPF value converters turn a PreviewTextChange into display text for binding, one for
 * the new side and one for the old. Each shows the change's text, document name and span.
 * ConvertBack returns null, so edits cannot flow back to the source.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Data;

namespace DevExpress.CodeRush.VisualStudio {
    public class NewTextChangeConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            var change = value as PreviewTextChange;
            // Anything other than a PreviewTextChange, including null, converts to null.
            return change == null ? null : $"{change.New.NewText} ({change.NewDocument.Name}[{change.New.Span}])";
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            return null;
        }
    }
    public class OldTextChangeConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            var change = value as PreviewTextChange;
            return change == null ? null : $"{change.Old.NewText} ({change.OldDocument.Name}[{change.Old.Span}])";
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            return null;
        }
    }
}
