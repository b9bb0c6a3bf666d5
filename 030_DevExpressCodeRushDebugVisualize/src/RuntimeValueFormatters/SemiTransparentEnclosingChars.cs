/*
 * Dims the enclosing characters of each format part, such as quotes, apostrophes, braces and hash
 * signs, to half opacity. It applies to char-typed values, including nullable chars and arrays in
 * both C# and Visual Basic spellings. It also applies to any value whose first and last characters
 * are both enclosing characters, unless the value is an error or its evaluation threw or had side
 * effects. For each part it checks one leading and one trailing character; for char types the
 * leading one is the first apostrophe within the part.
 */
namespace DevExpress.CodeRush.DebugVisualizer.RuntimeValueFormatters {
	using System;
	using System.ComponentModel.Composition;
	using System.Threading.Tasks;
	using DevExpress.CodeRush.Foundation.Debugger;
	using DevExpress.CodeRush.Platform.Debugger;
	using FormattableString = DevExpress.CodeRush.Foundation.Debugger.FormattableString;

	[Export(typeof(IRuntimeValueDisplayTextFormatter))]
	internal class SemiTransparentEnclosingChars : IRuntimeValueDisplayTextFormatter {
		public int Order => 20;

		public bool IsAvailable(RuntimeContext context, DisplayText displayText) {
			if (context.EvaluationHasSideEffects || context.EvaluationThrewException || context.RuntimeValue.IsError)
				return false;
			IRuntimeValue runtimeValue = context.RuntimeValue;
			return RequiresSemiTransparentRendering(runtimeValue.ClrType, runtimeValue.Value);
		}

		public Task FormatDisplayValue(RuntimeContext context, FormattableString valueToFormat, Tuple<int, int>[] formatParts) {
			string expressionType = context.RuntimeValue.ClrType;
			foreach (Tuple<int, int> formatPart in formatParts) {
				// The first and last characters are handled separately, so a part whose opener and
				// closer differ can have only one of them dimmed.
				ExtractFirstCharacter(context.Language, expressionType, valueToFormat.Text, formatPart.Item1, formatPart.Item2, out int firstCharIndex, out int firstCharLength);
				if (firstCharLength > 0)
					valueToFormat.SetOpacity(0.5, firstCharIndex, firstCharLength);

				ExtractLastCharacter(context.Language, expressionType, valueToFormat.Text, formatPart.Item1, formatPart.Item2, out int lastCharIndex, out int lastCharLength);
				if (lastCharLength > 0)
					valueToFormat.SetOpacity(0.5, lastCharIndex, lastCharLength);
			}
			return Task.CompletedTask;
		}

		private static bool RequiresSemiTransparentRendering(string expressionType, string expressionValue) {
			return IsSystemChar(expressionType) || HasEnclosingCharacters(expressionValue);
		}

		private static bool IsSystemChar(string expressionType) {
			return
				expressionType == "System.Char" ||
				expressionType == "System.Nullable[System.Char]" ||
				expressionType == "System.Char[]" ||
				expressionType == "System.Nullable[System.Char][]" ||
				expressionType == "System.Char()" ||
				expressionType == "System.Nullable[System.Char]()";
		}

		private static bool HasEnclosingCharacters(string expressionValue) {
			// One character cannot be both opener and closer, so at least two characters are
			// required.
			return !string.IsNullOrEmpty(expressionValue) && expressionValue.Length > 1 &&
				   IsEnclosingCharacter(expressionValue[0]) &&
				   IsEnclosingCharacter(expressionValue[expressionValue.Length - 1]);
		}

		private static bool IsEnclosingCharacter(char character) {
			switch (character) {
				case '\'':
				case '"':
				case '{':
				case '}':
				case '#':
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// For char types the prefix runs up to the first apostrophe within the part. For a part 97
		/// 'a' starting at 0 the prefix is 3, so the apostrophe at index 3 is dimmed. Without an
		/// apostrophe the prefix is 0.
		/// </summary>
		private int GetPrefixLength(string expressionType, string expressionValue, int startIndex, int length) {
			if (!IsSystemChar(expressionType))
				return 0;
			int baseIndex = expressionValue.IndexOf("'", startIndex, length);
			if (baseIndex == -1)
				return 0;

			return baseIndex - startIndex;
		}

		/// <summary>
		/// The result is always zero, so the trailing check below looks at the part's final
		/// character.
		/// </summary>
		private int GetPostfixLength(string expressionType, string expressionValue) {
			return 0;
		}

		private void ExtractFirstCharacter(string language, string expressionType, string expressionValue, int startIndex, int length, out int firstCharacterIndex, out int firstCharacterLength) {
			firstCharacterIndex = startIndex + GetPrefixLength(expressionType, expressionValue, startIndex, length);
			firstCharacterLength = IsEnclosingCharacter(expressionValue[firstCharacterIndex]) ? 1 : 0;
		}

		private void ExtractLastCharacter(string language, string expressionType, string expressionValue, int startIndex, int length, out int lastCharacterIndex, out int lastCharacterLength) {
			// A Visual Basic char literal such as "a"c ends with a quote and the c suffix, and
			// both characters are dimmed together.
			if (language == "Visual Basic" && IsSystemChar(expressionType) && expressionValue[startIndex + length - 2] == '"' && expressionValue[startIndex + length - 1] == 'c') {
				lastCharacterIndex = startIndex + length - 2;
				lastCharacterLength = 2;
				return;
			}
			int postfixLength = GetPostfixLength(expressionType, expressionValue);
			if (IsEnclosingCharacter(expressionValue[startIndex + length - postfixLength - 1])) {
				lastCharacterIndex = startIndex + length - postfixLength - 1;
				lastCharacterLength = 1;
				return;
			}
			// With no enclosing last character the length is 0 and the caller sets no opacity.
			lastCharacterIndex = startIndex + length - 1;
			lastCharacterLength = 0;
		}
	}
}
