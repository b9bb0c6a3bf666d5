namespace TelraTro.NewPreprocessor {
    using System;

	public class CommentRemovingHelper {
		private const string SingleLineCommentStart = "//";
		private const string MultiLineCommentStart = "/*";
		private const string MultiLineCommentEnd = "*/";

		public static string RemoveCommentsFromMacro(string macroDefinition) {
			if (macroDefinition == null)
				return string.Empty;
			string result = macroDefinition;
			int circularReferenceCounter = 0;
			while (HasComments(result) && circularReferenceCounter < 1000) {
				if (HasMultiLineComment(result))
					result = RemoveMultiLineComment(result);
				else
					if (HasSingleLineComment(result))
						result = RemoveSingleLineComment(result);
			}
			return result;
		}

		private static bool HasComments(string definition) {
			return HasSingleLineComment(definition) || HasMultiLineComment(definition);
		}

		/// <summary>
		/// Returns the first index of marker outside single or double quotes, or -1 if there is
		/// none. Inside a literal a backslash skips the next character, so an escaped quote does
		/// not close it. In the text "a//b" // c, only the second // is found.
		/// </summary>
		private static int IndexOfOutsideLiteral(string definition, string marker) {
			char quote = '\0';
			for (int i = 0; i < definition.Length; i++) {
				char c = definition[i];
				if (quote != '\0') {
					if (c == '\\')
						i++;
					else if (c == quote)
						quote = '\0';
				} else if (c == '"' || c == '\'') {
					quote = c;
				} else if (string.CompareOrdinal(definition, i, marker, 0, marker.Length) == 0) {
					return i;
				}
			}
			return -1;
		}

		private static bool HasSingleLineComment(string definition) {
			int location = IndexOfOutsideLiteral(definition, SingleLineCommentStart);
			if (location == -1)
				return false;
			else
				return true;
		}

		private static bool HasMultiLineComment(string definition) {
			int startLocation = definition.IndexOf(MultiLineCommentStart);
			int endLocation = startLocation == -1 ? -1 : definition.IndexOf(MultiLineCommentEnd, startLocation + MultiLineCommentStart.Length);

			// Both markers need to be present, with the end marker after the start marker.
			if (startLocation == -1 || endLocation == -1)
				return false;
			else
				return true;
		}

		private static string RemoveSingleLineComment(string definition) {
			int location = IndexOfOutsideLiteral(definition, SingleLineCommentStart);
			string result = definition;
			if (location != -1) {
				result = result.Substring(0, location);
			}
			return result.Trim();
		}

		private static string RemoveMultiLineComment(string definition) {
			int startLocation = definition.IndexOf(MultiLineCommentStart);
			int endLocation = startLocation == -1 ? -1 : definition.IndexOf(MultiLineCommentEnd, startLocation + MultiLineCommentStart.Length);
			string result = definition;
			if (startLocation != -1 && endLocation != -1) {
				// Removes everything from the start marker through the end marker: the length
				// removed is end minus start plus 2.
				result = result.Remove(startLocation, endLocation - startLocation + MultiLineCommentEnd.Length);
			}
			return result.Trim();
		}
	}
}
