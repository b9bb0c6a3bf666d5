/*
 * Handles values that are evaluation errors from an evaluation without side effects. As a provider
 * it rebuilds the display text with no format parts, and as a formatter it sets the whole text to
 * 0.7 opacity.
 */
namespace DevExpress.CodeRush.DebugVisualizer.RuntimeValueFormatters {
	using System;
	using System.ComponentModel.Composition;
	using System.Threading.Tasks;
	using DevExpress.CodeRush.Foundation.Debugger;
	using FormattableString = DevExpress.CodeRush.Foundation.Debugger.FormattableString;

	[Export(typeof(IRuntimeValueDisplayTextProvider))]
	[Export(typeof(IRuntimeValueDisplayTextFormatter))]
	internal class ErrorValue : IRuntimeValueDisplayTextProvider, IRuntimeValueDisplayTextFormatter {
		int IRuntimeValueDisplayTextProvider.Order => 30;
		int IRuntimeValueDisplayTextFormatter.Order => 50;

		public Task<DisplayText> GetDisplayText(RuntimeContext context, DisplayText displayText) {
			// Without a thrown exception the text stays as it is and only the format parts are
			// dropped.
			if (!context.EvaluationThrewException)
				return Task.FromResult(new DisplayText(displayText.Value, new Tuple<int, int>[0]));
			// The quoted value name plus one trailing space is cut from the message, so for a
			// value named x the text "'x' is not defined" becomes "is not defined".
			return Task.FromResult(new DisplayText(displayText.Value.Replace($"'{context.RuntimeValue.Name}' ", string.Empty), new Tuple<int, int>[0]));
		}

		public Task FormatDisplayValue(RuntimeContext context, FormattableString displayText, Tuple<int, int>[] formatParts) {
			displayText.SetOpacity(0.7);
			return Task.CompletedTask;
		}

		public bool IsAvailable(RuntimeContext context) => IsAvailableCore(context);
		public bool IsAvailable(RuntimeContext context, DisplayText displayText) => IsAvailableCore(context);

		private bool IsAvailableCore(RuntimeContext context) {
			return context.RuntimeValue.IsError && !context.EvaluationHasSideEffects;
		}
	}
}
