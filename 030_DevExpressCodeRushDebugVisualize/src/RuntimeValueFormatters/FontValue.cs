/*
 * Renders the display text of a font-describing value in the typeface it names, keeping the size
 * found at position 0. System.Drawing fonts and font families give the name through their Name
 * child. A WPF Typeface is first replaced by its FontFamily child, which then goes through the
 * same path as a WPF FontFamily and gives the name through its Source child. IsAvailable limits
 * the formatter to these four type names, for non-null values from evaluations without side
 * effects or exceptions.
 */
namespace DevExpress.CodeRush.DebugVisualizer.RuntimeValueFormatters {
	using System.ComponentModel.Composition;
	using System.Threading.Tasks;
	using DevExpress.CodeRush.Foundation.Debugger;
	using DevExpress.CodeRush.Platform.Debugger;

	[Export(typeof(IRuntimeValueDisplayTextFormatter))]
	internal class FontValue : IRuntimeValueDisplayTextFormatter {
		private const string SystemDrawingFont = "System.Drawing.Font";
		private const string SystemDrawingFontFamily = "System.Drawing.FontFamily";
		private const string SystemWindowsMediaTypeface = "System.Windows.Media.Typeface";
		private const string SystemWindowsMediaFontFamily = "System.Windows.Media.FontFamily";

		public int Order => 100;

		public async Task FormatDisplayValue(RuntimeContext context, FormattableString valueToFormat, System.Tuple<int, int>[] formatParts) {
			IRuntimeValue expressionResult = context.RuntimeValue;
			if (expressionResult == null)
				return;
			FormattedStringFont font = valueToFormat.GetFontAt(0);
			if (expressionResult.Type == SystemDrawingFont || expressionResult.Type == SystemDrawingFontFamily) {
				IRuntimeValue fontNameChild = await expressionResult.GetChildValueAsync("Name", true).ConfigureAwait(false);
				// The child value is a quoted string, so at least two characters are needed before
				// the quotes can be stripped.
				if (fontNameChild == null || string.IsNullOrEmpty(fontNameChild.Value) || fontNameChild.Value.Length < 2)
					return;
				// Substring drops the first and last character, so a child value of "Arial" with
				// its quotes yields Arial.
				valueToFormat.SetFont(fontNameChild.Value.Substring(1, fontNameChild.Value.Length - 2), font.Size);
				return;
			}

			if (expressionResult.Type == SystemWindowsMediaTypeface) {
				IRuntimeValue fontName = await expressionResult.GetChildValueAsync("FontFamily", true).ConfigureAwait(false);
				// The Typeface's FontFamily child takes the place of the value, so the FontFamily
				// check below reads that child's Source; a null child ends formatting at the next
				// check.
				expressionResult = fontName;
			}

			if (expressionResult == null)
				return;

			if (expressionResult.Type == SystemWindowsMediaFontFamily) {
				IRuntimeValue fontName = await expressionResult.GetChildValueAsync("Source", true).ConfigureAwait(false);
				if (fontName == null || string.IsNullOrEmpty(fontName.Value) || fontName.Value.Length < 2)
					return;
				valueToFormat.SetFont(fontName.Value.Substring(1, fontName.Value.Length - 2), font.Size);
			}
		}

		public bool IsAvailable(RuntimeContext context, DisplayText displayText) {
			if (context.EvaluationHasSideEffects || context.EvaluationThrewException)
				return false;
			IRuntimeValue expressionResult = context.RuntimeValue;
			if (expressionResult == null || expressionResult.IsNull)
				return false;
			return expressionResult.Type == SystemDrawingFont
				|| expressionResult.Type == SystemDrawingFontFamily
				|| expressionResult.Type == SystemWindowsMediaTypeface
				|| expressionResult.Type == SystemWindowsMediaFontFamily;
		}
	}
}
