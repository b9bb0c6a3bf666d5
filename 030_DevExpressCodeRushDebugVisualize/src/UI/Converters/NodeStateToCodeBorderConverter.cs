/*
 * WPF converter that picks a border style from an expression tree node state. Focus wins over
 * mouse-over, any other state gets the invisible style, and null input gives null. Converting back
 * always yields null.
 */
namespace DevExpress.CodeRush.DebugVisualizer.UI.Converters {
    using DevExpress.CodeRush.DebugVisualizer.ExpressionTrees;
    using System;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Markup;

    internal class NodeStateToCodeBorderConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            if(value == null)
                return null;
            // A non-null value that is not an ExpressionTreeNodeState throws on this cast.
            var state = (ExpressionTreeNodeState)value;
            if(state.Focus == ExpressionTreeNodeFocus.Focused)
                return FocusedStyle;
            if(state.IsMouseOver)
                return MouseOverStyle;
            return InvisibleStyle;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            return null;
        }

        public Style FocusedStyle { get; set; }
        public Style MouseOverStyle { get; set; }
        public Style InvisibleStyle { get; set; }
    }
}
