using System.Collections.Specialized;

namespace DevExpress.CodeRush.Text {
	public static class StringUtils {
		public static bool IsNullOrEmpty(string value) {
			return string.IsNullOrEmpty(value);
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
