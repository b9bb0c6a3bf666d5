/*
 * Registers a display-format provider for boolean values that decide the result of their parent
 * expression. CheckAvailability turns the format on only when the context flags the value as
 * conclusive and the highlighting option is enabled. Apply then sets the conclusive-value color
 * and a bold font.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Extensions;

using CR_DebuggerVisualizer.Options;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace CR_DebuggerVisualizer
{
    internal class ConclusiveBooleanValue
    {
        public ConclusiveBooleanValue(ExpressionDisplayFormatProvider provider)
        {
            provider.ProviderName = "ConclusiveBooleanValue";
            provider.Description = "Emphasizes boolean values which are conlusive for parent value (e.g. first true in set or ||).";
            provider.Register = true;

            provider.Apply += Apply;
            provider.CheckAvailability += CheckAvailability;
        }

        private void Apply(GetExpressionDisplayFormatEventArgs ea)
        {
            // Keeps the configured value font name and size and changes only the style to bold.
            ea.SetFont(ColorOptions.Current.ExpressionValueValueFontName, ColorOptions.Current.ExpressionValueValueFontSize, FontStyle.Bold);
            ea.SetColor(ColorOptions.Current.ExpressionValueConclusiveValueTextColor);
        }

        private void CheckAvailability(CheckExpressionPreviewAvailabilityEventArgs ea)
        {
            ea.Available = ea.Context.IsValueConclusiveBoolean && DebuggerVisualizerOptions.Current.HighlightConclusiveBooleanSubexpressions;
        }
    }
}
