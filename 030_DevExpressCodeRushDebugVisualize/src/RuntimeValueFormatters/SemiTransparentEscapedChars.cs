/*
 * For string values, dims the escape sequences inside each format part: a backslash together with
 * the character after it, or only the first backslash of a doubled backslash.
 */
namespace DevExpress.CodeRush.DebugVisualizer.RuntimeValueFormatters {
	using System;
	using System.ComponentModel.Composition;
	using System.Threading.Tasks;
	using DevExpress.CodeRush.Foundation.Debugger;
	using FormattableString = DevExpress.CodeRush.Foundation.Debugger.FormattableString;

	[Export(typeof(IRuntimeValueDisplayTextFormatter))]
	internal class SemiTransparentEscapedChars : IRuntimeValueDisplayTextFormatter {
		public int Order => 25;

		public Task FormatDisplayValue(RuntimeContext context, FormattableString displayText, Tuple<int, int>[] formatParts) {
			foreach (Tuple<int, int> part in formatParts) {
				string p = displayText.Text.Substring(part.Item1, part.Item2);
				// The scan stops at index 400 of the part or before its last character, so p[index
				// + 1] always exists. Resuming at index + 2 skips the escaped character. Example:
				// part a\nb dims two characters at offset 1.
				for (int index = p.IndexOf('\\'); index >= 0 && index < Math.Min(400, p.Length - 1); index = p.IndexOf('\\', index + 2)) {
					if (p[index + 1] == '\\')
						displayText.SetOpacity(0.5, index + part.Item1, 1);
					else
						displayText.SetOpacity(0.5, index + part.Item1, 2);
				}
			}
			return Task.CompletedTask;
		}

		public bool IsAvailable(RuntimeContext context, DisplayText displayText) {
			return context.RuntimeValue.ClrType == "System.String";
		}
	}
}
