/*
 * When the general option for highlighting conclusive boolean subexpressions is on, shows such a
 * value in bold, in the conclusive-value color from the color options. The MEF-imported
 * optionsProvider is read both to decide availability and to pick the color.
 */
namespace DevExpress.CodeRush.DebugVisualizer.RuntimeValueFormatters {
	using System;
	using System.ComponentModel.Composition;
	using System.Threading.Tasks;
	using System.Windows;
	using DevExpress.CodeRush.DebugVisualizer.Options;
	using DevExpress.CodeRush.Foundation.Debugger;
	using FormattableString = DevExpress.CodeRush.Foundation.Debugger.FormattableString;

	[Export(typeof(IRuntimeValueDisplayTextFormatter))]
	internal class ConclusiveBooleanValue : IRuntimeValueDisplayTextFormatter {
		[Import]
		private IOptionsProvider optionsProvider = null;
		public int Order => 30;

		public Task FormatDisplayValue(RuntimeContext context, FormattableString valueToFormat, System.Tuple<int, int>[] formatParts) {
			// Empty text returns before GetFontAt(0) reads the first position.
			if (string.IsNullOrEmpty(valueToFormat.Text))
				return Task.CompletedTask;
			// Name, size, style and stretch come from the font at position 0, so only the weight
			// changes to bold.
			FormattedStringFont valueToFormatFont = valueToFormat.GetFontAt(0);
			valueToFormat.SetFont(valueToFormatFont.Name, valueToFormatFont.Size, valueToFormatFont.Style, FontWeights.Bold, valueToFormatFont.Stretch);
			valueToFormat.SetColor(optionsProvider.ColorOptions.ExpressionValueConclusiveValueTextColor);
			return Task.CompletedTask;
		}

		public bool IsAvailable(RuntimeContext context, DisplayText displayText) {
			return context.IsValueConclusiveBoolean && optionsProvider.GeneralOptions.HighlightConclusiveBooleanSubexpressions;
		}
	}
}
