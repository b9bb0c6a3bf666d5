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
			// The counter is never incremented, so this limit does not by itself bound the loop.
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

		private static bool HasSingleLineComment(string definition) {
			int location = definition.IndexOf(SingleLineCommentStart);
			if (location == -1)
				return false;
			else
				return true;
		}

		private static bool HasMultiLineComment(string definition) {
			int startLocation = definition.IndexOf(MultiLineCommentStart);
			int endLocation = definition.IndexOf(MultiLineCommentEnd);

			// Both markers only need to be present; their order is not checked.
			if (startLocation == -1 || endLocation == -1)
				return false;
			else
				return true;
		}

		private static string RemoveSingleLineComment(string definition) {
			int location = definition.IndexOf(SingleLineCommentStart);
			string result = definition;
			if (location != -1) {
				// Everything from "//" to the end is dropped, because a macro definition arrives
				// here as a single line.
				result = result.Substring(0, location);
			}
			return result.Trim();
		}

		private static string RemoveMultiLineComment(string definition) {
			int startLocation = definition.IndexOf(MultiLineCommentStart);
			int endLocation = definition.IndexOf(MultiLineCommentEnd);
			string result = definition;
			if (startLocation != -1) {
				result = result.Remove(startLocation, endLocation - startLocation + MultiLineCommentEnd.Length);
			}
			return result.Trim();
		}
	}
}
