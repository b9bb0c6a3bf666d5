using System.Collections.Specialized;

namespace DevExpress.CodeRush.Text {
	public static partial class StringUtils {
		public static bool IsNullOrEmpty(string value) {
			return string.IsNullOrEmpty(value);
		}
		/// <summary>The letters and digits the text starts with ("value2:" gives "value2"); empty when it starts with neither.</summary>
		public static string ExtractStartingWord(string text) {
			if (string.IsNullOrEmpty(text))
				return string.Empty;
			int length = 0;
			while (length < text.Length && char.IsLetterOrDigit(text[length]))
				length++;
			return text.Substring(0, length);
		}
		/// <summary>The text with the given part in upper case ("name", 0, 1 gives "Name").</summary>
		public static string SubstringToUpper(string text, int start, int length) {
			if (string.IsNullOrEmpty(text) || start < 0 || start >= text.Length)
				return text;
			length = System.Math.Min(length, text.Length - start);
			return text.Substring(0, start) + text.Substring(start, length).ToUpper() + text.Substring(start + length);
		}
		/// <summary>The marks around a type name in generated code, which the expansion reads and removes (with the type made simple or full).</summary>
		public const string TypeStartTag = "««type";
		public const string TypeEndTag = "type»»";
		/// <summary>The text marked as a type name, between TypeStartTag and TypeEndTag; an empty text stays empty.</summary>
		public static string AddTypeTagsToText(string text) {
			if (string.IsNullOrEmpty(text))
				return text;
			return TypeStartTag + text + TypeEndTag;
		}
		/// <summary>How many spaces and tabs the line starts with; 0 for null.</summary>
		public static int GetLeadingWhiteSpaceCharCount(string line) {
			if (line == null)
				return 0;
			int count = 0;
			while (count < line.Length && (line[count] == ' ' || line[count] == '\t'))
				count++;
			return count;
		}
		/// <summary>The spaces and tabs the line starts with; empty for null.</summary>
		public static string GetLeadingWhiteSpace(string line) {
			return line == null ? string.Empty : line.Substring(0, GetLeadingWhiteSpaceCharCount(line));
		}
		/// <summary>How many spaces and tabs the line ends with; 0 for null.</summary>
		public static int GetClosingWhiteSpaceCharCount(string line) {
			if (line == null)
				return 0;
			int count = 0;
			while (count < line.Length && (line[line.Length - 1 - count] == ' ' || line[line.Length - 1 - count] == '\t'))
				count++;
			return count;
		}
		/// <summary>
		/// A copy of the collection with the same strings, or null for null.
		/// </summary>
		public static StringCollection CloneStringCollection(StringCollection source) {
			if (source == null)
				return null;
			StringCollection result = new StringCollection();
			foreach (string item in source)
				result.Add(item);
			return result;
		}
	}
}
