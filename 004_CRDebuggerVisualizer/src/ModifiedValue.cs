/*
 * Registers a display-format provider that draws a value in the changed-value text color whenever
 * the context flags it as modified. Unlike the conclusive-boolean format, it has no option switch
 * and leaves the font unchanged.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Extensions;

using CR_DebuggerVisualizer.Options;

namespace CR_DebuggerVisualizer
{
    internal class ModifiedValue
    {
        public ModifiedValue(ExpressionDisplayFormatProvider provider)
        {
            provider.ProviderName = "ModifiedValue";
            provider.Description = "Draws modified values with different color.";
            provider.Register = true;

            provider.Apply += Apply;
            provider.CheckAvailability += CheckAvailability;
        }

        private void Apply(GetExpressionDisplayFormatEventArgs ea)
        {
            ea.SetColor(ColorOptions.Current.ExpressionValueChangedValueTextColor);
        }

        private void CheckAvailability(CheckExpressionPreviewAvailabilityEventArgs ea)
        {
            ea.Available = ea.Context.IsValueModified;
        }
    }
}
