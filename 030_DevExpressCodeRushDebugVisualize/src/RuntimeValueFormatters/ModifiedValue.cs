/*
 * When the context marks the value as modified, colors the whole display text with the
 * changed-value color from the MEF-imported color options.
 */
namespace DevExpress.CodeRush.DebugVisualizer.RuntimeValueFormatters {
	using System;
	using System.ComponentModel.Composition;
	using System.Threading.Tasks;

	using DevExpress.CodeRush.DebugVisualizer.Options;
	using DevExpress.CodeRush.Foundation.Debugger;
	using FormattableString = DevExpress.CodeRush.Foundation.Debugger.FormattableString;

	[Export(typeof(IRuntimeValueDisplayTextFormatter))]
	internal class ModifiedValue : IRuntimeValueDisplayTextFormatter {
		[Import]
		private IOptionsProvider optionsProvider = null;
		public int Order => 10;

		public Task FormatDisplayValue(RuntimeContext context, FormattableString valueToFormat, Tuple<int, int>[] formatParts) {
			// No range is given, so the color covers the entire text regardless of format parts.
			valueToFormat.SetColor(optionsProvider.ColorOptions.ExpressionValueChangedValueTextColor);
			return Task.CompletedTask;
		}

		public bool IsAvailable(RuntimeContext context, DisplayText displayText) {
			return context.IsValueModified;
		}
	}
}
