/*
 * Supplies a fallback display text for a runtime value by having the debugger evaluate ToString()
 * on it. The constructor names the provider and subscribes both handlers. CheckAvailability
 * decides whether the provider applies at all. Apply then evaluates the call, wraps the result in
 * braces and publishes it only when the original value accepts it as meaningful.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Extensions;
using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer.ExpressionPreviewProviders
{
    internal class CallToString
    {
        /// <summary>
        /// All configuration and event wiring happens here, so a provider passed in is usable as
        /// soon as this object is constructed.
        /// </summary>
        public CallToString(ExpressionDisplayValueProvider provider)
        {
            provider.ProviderName = "CallToString";
            provider.Description = "Calls ToString() method to get more human readable result.";
            provider.Register = true;

            provider.Apply += Apply;
            provider.CheckAvailability += CheckAvailability;
        }


        /// <summary>
        /// The provider is offered only for a value with non-empty text that is neither null nor
        /// already meaningful. The early returns leave ea.Available untouched rather than setting
        /// it to false.
        /// </summary>
        void CheckAvailability(CheckExpressionPreviewAvailabilityEventArgs ea)
        {
            if (string.IsNullOrEmpty(ea.Context.RuntimeValue.Value))
            {
                return;
            }

            if (ea.Context.RuntimeValue.IsNull || ea.Context.RuntimeValue.IsMeaningful)
            {
                return;
            }

            ea.Available = true;
        }


        /// <summary>
        /// Every failure path returns without setting Handled, so the value keeps whatever display
        /// text it had.
        /// </summary>
        void Apply(GetExpressionDisplayValueEventArgs ea)
        {
            // The name is parenthesized so that a compound name calls ToString on the whole
            // expression. For example, "a ?? b" becomes "(a ?? b).ToString()" rather than "a ??
            // b.ToString()".
            string expr = "(" + ea.Context.RuntimeValue.Name + ").ToString()";

            IEvaluationResult result = ea.Context.EvaluateExpression(expr, true, true);
            if (result == null || !result.HasValue)
            {
                return;
            }

            IRuntimeValue runtimeValue = result.Value;
            if (runtimeValue == null || runtimeValue.IsNull)
            {
                return;
            }

            // A result of 3,4 is shown as {3,4}.
            string displayValue = "{" + runtimeValue.Value + "}";

            // Both the braced text and its GetNullableClrTypeName form for the context language
            // must pass the original value's IsMeaningful check before the text replaces the
            // display.
            if (!ea.Context.RuntimeValue.IsMeaningful(displayValue) || !ea.Context.RuntimeValue.IsMeaningful(displayValue.GetNullableClrTypeName(ea.Context.Language)))
            {
                return;
            }

            ea.DisplayText = displayValue;
            ea.Handled = true;
        }
    }
}
