/*
 * Handles a value that is the left side of an assignment and whose evaluation failed with a
 * KeyNotFoundException, as when a new key is first assigned through an indexer. The text is
 * replaced by «Empty», dimmed to half opacity, and its warning icon is removed.
 */
namespace DevExpress.CodeRush.DebugVisualizer.RuntimeValueFormatters {
	using System;
	using System.ComponentModel.Composition;
	using System.Threading.Tasks;
	using DevExpress.CodeRush.Foundation.Debugger;
	using FormattableString = DevExpress.CodeRush.Foundation.Debugger.FormattableString;

	[Export(typeof(IRuntimeValueDisplayTextFormatter))]
	[Export(typeof(IRuntimeValueDisplayTextProvider))]
	internal class NotExistingKeyAssignedForTheFirstTime : IRuntimeValueDisplayTextFormatter, IRuntimeValueDisplayTextProvider {
		/// <summary>
		/// The replacement never depends on the context, so one completed task is cached and
		/// returned on every call.
		/// </summary>
		private static readonly Task<DisplayText> task = Task.FromResult(new DisplayText("«Empty»", new Tuple<int, int>[0]));
		int IRuntimeValueDisplayTextProvider.Order => 20;
		int IRuntimeValueDisplayTextFormatter.Order => 40;

		public Task FormatDisplayValue(RuntimeContext context, FormattableString displayText, Tuple<int, int>[] formatParts) {
			displayText.SetOpacity(0.5);
			displayText.RemoveIcon(EvaluationIcon.Warning);
			return Task.CompletedTask;
		}

		public Task<DisplayText> GetDisplayText(RuntimeContext context, DisplayText displayText) {
			return task;
		}

		public bool IsAvailable(RuntimeContext context) => IsAvailableCore(context);
		public bool IsAvailable(RuntimeContext context, DisplayText displayText) => IsAvailableCore(context);

		private bool IsAvailableCore(RuntimeContext context) {
			// Both conditions must hold together; an error on a value that is not an assignment
			// target is left to other handlers.
			return context.IsValueLeftSideOfAssignment && context.RuntimeValue.IsError && context.RuntimeValue.Value.Contains("KeyNotFoundException");
		}
	}
}
