/*
 * WPF converter that maps a node state's focus value to one of three settable styles. A null
 * value, or a focus value outside the three cases, gives null. Unlike the border converter,
 * mouse-over plays no part. Converting back always gives null.
 */
namespace DevExpress.CodeRush.DebugVisualizer.UI.Converters {
    using DevExpress.CodeRush.DebugVisualizer.ExpressionTrees;
    using System;
    using System.Windows;
    using System.Windows.Data;

    internal class NodeStateToStyleConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            if(value == null)
                return null;
            // A non-null value of another type throws on this cast.
            var state = (ExpressionTreeNodeState)value;
            switch(state.Focus) {
                case ExpressionTreeNodeFocus.Focused:
                    return FocusedStyle;
                case ExpressionTreeNodeFocus.ChildFocused:
                    return ChildFocusedStyle;
                case ExpressionTreeNodeFocus.NotFocused:
                    return NotFocusedStyle;
                // Any focus value not listed yields no style.
                default:
                    return null;
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            return null;
        }

        public Style FocusedStyle { get; set; }
        public Style ChildFocusedStyle { get; set; }
        public Style NotFocusedStyle { get; set; }
    }
}
