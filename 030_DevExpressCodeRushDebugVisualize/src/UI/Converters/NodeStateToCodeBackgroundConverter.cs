/*
 * Chooses one of three ControlTemplates for a code element's background from its node state. Focus
 * wins over mouse-over, and every other state gets InvisibleTemplate. The templates are plain
 * settable properties and are returned as set, so an unset one yields null.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using DevExpress.CodeRush.DebugVisualizer.ExpressionTrees;

namespace DevExpress.CodeRush.DebugVisualizer.UI.Converters
{
    class NodeStateToCodeBackgroundConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null state returns null. A non-null value of any other type throws on the cast
            // below.
            if (value == null)
                return null;

            ExpressionTreeNodeState state = (ExpressionTreeNodeState)value;
            if (state.Focus == ExpressionTreeNodeFocus.Focused)
            {
                return FocusedTemplate;
            }

            // Reached only when the node is not Focused, so a focused node under the mouse still
            // gets FocusedTemplate.
            if (state.IsMouseOver)
            {
                return MouseOverTemplate;
            }

            return InvisibleTemplate;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        public ControlTemplate FocusedTemplate { get; set; }

        public ControlTemplate MouseOverTemplate { get; set; }

        public ControlTemplate InvisibleTemplate { get; set; }
    }
}
