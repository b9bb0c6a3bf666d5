/*
 * Five WPF multi-value converters that each return one value from an IColorOptions source for
 * drawing the expression-tree node map. The fill and border converters take three values, in this
 * order: options, focus and a painted flag. They test them in a fixed order: unpainted first, then
 * Focused, then ChildFocused, else the default. The Conclusive variants keep that order but read
 * the conclusive option set, except in the unpainted case. The line converter takes only options
 * and focus. Every ConvertBack returns null.
 */
using System;
using System.Globalization;
using DevExpress.CodeRush.DebugVisualizer.ExpressionTrees;
using System.Windows.Data;
using DevExpress.CodeRush.DebugVisualizer.Options;

namespace DevExpress.CodeRush.DebugVisualizer.UI.Converters
{
    class ExpressionFillMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The count is checked, but each entry is then cast directly. An entry of another type
            // throws InvalidCastException rather than ArgumentException.
            if (values == null || values.Length != 3)
                throw new ArgumentException(@"Incorrect values", nameof(values));

            IColorOptions options = (IColorOptions)values[0];

            ExpressionTreeNodeFocus focus = (ExpressionTreeNodeFocus)values[1];
            bool shouldBePainted = (bool)values[2];

            // The painted flag wins over focus. For example, shouldBePainted false with focus
            // Focused still returns NodeMapHiddenNodeBackground.
            if (!shouldBePainted)
                return options.NodeMapHiddenNodeBackground;

            if (focus == ExpressionTreeNodeFocus.Focused)
                return options.NodeMapActiveNodeBackground;

            if (focus == ExpressionTreeNodeFocus.ChildFocused)
                return options.NodeMapParentNodeBackground;

            // NotFocused, and any focus value other than the two tested above, falls through to
            // the plain background.
            return options.NodeMapNodeBackground;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    class ConclusiveExpressionFillMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length != 3)
                throw new ArgumentException(@"Incorrect values", nameof(values));

            IColorOptions options = (IColorOptions)values[0];
            ExpressionTreeNodeFocus focus = (ExpressionTreeNodeFocus)values[1];
            bool shouldBePainted = (bool)values[2];

            // The unpainted case reads the same NodeMapHiddenNodeBackground as the ordinary fill
            // converter, so hidden conclusive and ordinary nodes get the same fill.
            if (!shouldBePainted)
                return options.NodeMapHiddenNodeBackground;

            // Only painted nodes reach the conclusive variants of the active, parent and default
            // backgrounds.
            if (focus == ExpressionTreeNodeFocus.Focused)
                return options.NodeMapActiveConclusiveNodeBackground;

            if (focus == ExpressionTreeNodeFocus.ChildFocused)
                return options.NodeMapParentConclusiveNodeBackground;

            return options.NodeMapConclusiveNodeBackground;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Connector lines take two values, [0] options and [1] focus; any focus other than NotFocused,
    /// including ChildFocused, uses the parent line colour.
    /// </summary>
    class ExpressionLineStrokeMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length != 2)
                throw new ArgumentException(@"Incorrect values", nameof(values));

            IColorOptions options = (IColorOptions)values[0];
            ExpressionTreeNodeFocus focus = (ExpressionTreeNodeFocus)values[1];

            // NotFocused is the only value that selects NodeMapLine.
            bool hasFocus = (focus != ExpressionTreeNodeFocus.NotFocused);
            return hasFocus ? options.NodeMapParentLine : options.NodeMapLine;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    class ExpressionStrokeMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length != 3)
                throw new ArgumentException(@"Incorrect values", nameof(values));

            IColorOptions options = (IColorOptions)values[0];

            ExpressionTreeNodeFocus focus = (ExpressionTreeNodeFocus)values[1];
            bool shouldBePainted = (bool)values[2];

            // Same precedence as the fill converter, read from the border options. An unpainted
            // node gets NodeMapHiddenNodeBorder whatever its focus.
            if (!shouldBePainted)
                return options.NodeMapHiddenNodeBorder;

            if (focus == ExpressionTreeNodeFocus.Focused)
                return options.NodeMapActiveNodeBorder;

            if (focus == ExpressionTreeNodeFocus.ChildFocused)
                return options.NodeMapParentNodeBorder;

            return options.NodeMapNodeBorder;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    class ConclusiveExpressionStrokeMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length != 3)
                throw new ArgumentException(@"Incorrect values", nameof(values));

            IColorOptions options = (IColorOptions)values[0];
            ExpressionTreeNodeFocus focus = (ExpressionTreeNodeFocus)values[1];
            bool shouldBePainted = (bool)values[2];

            // As with fills, the hidden border is shared with the ordinary stroke converter. Only
            // the visible states use the conclusive borders.
            if (!shouldBePainted)
                return options.NodeMapHiddenNodeBorder;

            if (focus == ExpressionTreeNodeFocus.Focused)
                return options.NodeMapActiveConclusiveNodeBorder;

            if (focus == ExpressionTreeNodeFocus.ChildFocused)
                return options.NodeMapParentConclusiveNodeBorder;

            return options.NodeMapConclusiveNodeBorder;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
