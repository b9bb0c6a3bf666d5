/*
 * Replaces the display text of a C# or Visual Basic array with a short summary: the element count
 * in the language's array brackets, then up to five element values in braces. It then dims
 * everything in that summary except the count and the element values. GetDisplayText builds the
 * string along with a list of (start, length) format parts that mark the count and each element.
 * FormatDisplayValue gets those parts back and sets half opacity on every gap between them. Both
 * roles share IsAvailableCore, which needs an array type name and a non-null value from an
 * evaluation that neither threw nor had side effects.
 */
namespace DevExpress.CodeRush.DebugVisualizer.RuntimeValueFormatters {
	using System;
	using System.Collections.Generic;
	using System.ComponentModel.Composition;
	using System.Threading.Tasks;

	using DevExpress.CodeRush.Foundation.Debugger;
	using DevExpress.CodeRush.Platform.Debugger;
	using FormattableString = DevExpress.CodeRush.Foundation.Debugger.FormattableString;

	[Export(typeof(IRuntimeValueDisplayTextProvider))]
	[Export(typeof(IRuntimeValueDisplayTextFormatter))]
	internal class ArrayValue : IRuntimeValueDisplayTextProvider, IRuntimeValueDisplayTextFormatter {
		private const int MaxCountOfDisplayableItems = 5;
		int IRuntimeValueDisplayTextProvider.Order => 60;
		int IRuntimeValueDisplayTextFormatter.Order => 80;

		public Task<DisplayText> GetDisplayText(RuntimeContext context, DisplayText displayText) {
			switch (context.Language) {
				case "C#":
					return FormatArray(context, displayText, "[",  "]");
				case "Visual Basic":
					return FormatArray(context, displayText, "(",  ")");
				default:
					return Task.FromResult(displayText);
			}
		}

		/// <summary>
		/// Example: a C# array of 7 items whose first five values are 1 to 5 becomes "[7] { 1, 2,
		/// 3, 4, 5… }", with part (1,1) for the count and parts (6,1), (9,1) and onward for the
		/// elements.
		/// </summary>
		private static async Task<DisplayText> FormatArray(RuntimeContext context, DisplayText displayText, string openArray, string closeArray) {
			int childValuesCount = await context.RuntimeValue.GetChildValuesCountAsync().ConfigureAwait(false);
			if (childValuesCount == 0)
				return displayText;
			int max = Math.Min(childValuesCount, MaxCountOfDisplayableItems);
			// Only the first max children are fetched, while the header still shows the full
			// count.
			IRuntimeValue[] items = await context.RuntimeValue.GetChildValuesAsync(max, true).ConfigureAwait(false);
			if (items == null || items.Length == 0)
				return displayText;
			string value = $"{openArray}{childValuesCount}{closeArray} {{ ";
			var formatParts = new List<Tuple<int, int>>();
			// The count part starts after the opening bracket. Its length is the header length
			// minus the bracket pair and " { ", which leaves the number of digits in the count.
			formatParts.Add(Tuple.Create(openArray.Length, value.Length - openArray.Length - closeArray.Length - " { ".Length));
			for (int i = 0; i < max; i++) {
				IRuntimeValue item = items[i];
				if (i != 0) {
					value += ", ";
				}
				// A missing element shows as "?" and gets no format part, so it is dimmed along
				// with the separators.
				if (item == null || item.Value == null) {
					value += "?";
				} else {
					formatParts.Add(Tuple.Create(value.Length, item.Value.Length));
					value += item.Value;
				}
			}
			// The ellipsis before the closing brace marks that the array holds more elements than
			// are shown.
			if (max < childValuesCount)
				value += "… }";
			else
				value += " }";
			return new DisplayText(value, formatParts.ToArray());
		}

		public Task FormatDisplayValue(RuntimeContext context, FormattableString displayText, Tuple<int, int>[] formatParts) {
			int lastFormatPartEnd = 0;
			foreach (Tuple<int, int> part in formatParts) {
				// Any text before the next part (brackets, braces, separators, "?") is set to half
				// opacity; text after the last part is dimmed below.
				if (lastFormatPartEnd < part.Item1)
					displayText.SetOpacity(0.5, lastFormatPartEnd, part.Item1 - lastFormatPartEnd);
				lastFormatPartEnd = part.Item1 + part.Item2;
			}
			if (lastFormatPartEnd < displayText.Text.Length)
				displayText.SetOpacity(0.5, lastFormatPartEnd, displayText.Text.Length - lastFormatPartEnd);
			return Task.CompletedTask;
		}

		public bool IsAvailable(RuntimeContext context) => IsAvailableCore(context);
		public bool IsAvailable(RuntimeContext context, DisplayText displayText) => IsAvailableCore(context);

		private bool IsAvailableCore(RuntimeContext context) =>
			!context.EvaluationHasSideEffects &&
			!context.EvaluationThrewException &&
			!context.RuntimeValue.IsNull &&
			IsArray(context.Language, context.RuntimeValue.Type);

		private bool IsArray(string language, string type) {
			if (string.IsNullOrEmpty(type))
				return false;
			switch (language) {
				case "C#":
					return type.EndsWith("[]");
				case "Visual Basic":
					return type.EndsWith("()");
				default:
					return false;
			}
		}
	}
}
