using System;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// Counts the text that SetText puts into documents in this session: lines and characters
	/// added, and the lines the replaced ranges spanned.
	/// </summary>
	public static class DocumentStatistics {
		static int _LinesAdded;
		static int _CharsAdded;
		static int _LinesReplaced;
		static int _Edits;

		/// <summary>The number of lines in text: one more than its line breaks (\r\n, \n or \r).</summary>
		public static int LineCount(string text) {
			if (string.IsNullOrEmpty(text))
				return 0;
			int count = 1;
			for (int i = 0; i < text.Length; i++) {
				if (text[i] == '\r') {
					count++;
					if (i + 1 < text.Length && text[i + 1] == '\n')
						i++;
				}
				else if (text[i] == '\n')
					count++;
			}
			return count;
		}
		public static void TextSet(TextDocument document, int linesAdded, int charsAdded, int startLine, int startOffset, int endLine, int endOffset, SourceRange range) {
			if (document == null)
				return;
			_Edits++;
			_LinesAdded += linesAdded;
			_CharsAdded += charsAdded;
			if (startLine != endLine || startOffset != endOffset)
				_LinesReplaced += Math.Abs(endLine - startLine) + 1;
		}
		public static int Edits {
			get { return _Edits; }
		}
		public static int LinesAdded {
			get { return _LinesAdded; }
		}
		public static int CharsAdded {
			get { return _CharsAdded; }
		}
		public static int LinesReplaced {
			get { return _LinesReplaced; }
		}
	}
}
