/*
 * Replaces the value of any evaluation that had side effects with a prompt to click and evaluate
 * it, shown at 0.7 opacity.
 */
namespace DevExpress.CodeRush.DebugVisualizer.RuntimeValueFormatters {
	using System;
	using System.ComponentModel.Composition;
	using System.Threading.Tasks;
	using DevExpress.CodeRush.Foundation.Debugger;
	using FormattableString = DevExpress.CodeRush.Foundation.Debugger.FormattableString;

	[Export(typeof(IRuntimeValueDisplayTextProvider))]
	[Export(typeof(IRuntimeValueDisplayTextFormatter))]
	internal class RefreshArrows : IRuntimeValueDisplayTextProvider, IRuntimeValueDisplayTextFormatter {
		private const string Message = "Click here to evaluate value";
		/// <summary>
		/// The replacement text is fixed, so a single completed task is built once and returned on
		/// every call, ignoring the incoming display text.
		/// </summary>
		private static Task<DisplayText> displayTextTask = Task.FromResult(new DisplayText(Message, new Tuple<int, int>[0]));
		int IRuntimeValueDisplayTextProvider.Order => 40;
		int IRuntimeValueDisplayTextFormatter.Order => 60;
		public Task<DisplayText> GetDisplayText(RuntimeContext context, DisplayText displayText) {
			return displayTextTask;
		}

		public Task FormatDisplayValue(RuntimeContext context, FormattableString displayText, Tuple<int, int>[] formatParts) {
			displayText.SetOpacity(0.7);
			return Task.CompletedTask;
		}

		public bool IsAvailable(RuntimeContext context) => context.EvaluationHasSideEffects;
		/// <summary>
		/// The display-text overload applies the same side-effect test.
		/// </summary>
		public bool IsAvailable(RuntimeContext context, DisplayText displayText) => IsAvailable(context);
	}
}
