namespace DevExpress.CodeRush.Platform.Text {
	public static partial class StringExt {
		/// <summary>The count of white-space characters the text starts with (0 for null).</summary>
		public static int GetLeadingWhiteSpaceCharCount(this string text) {
			int count = 0;
			while(text != null && count < text.Length && char.IsWhiteSpace(text[count]))
				count++;
			return count;
		}
		/// <summary>The count of white-space characters the text ends with (0 for null).</summary>
		public static int GetTrailingWhiteSpaceCharCount(this string text) {
			int count = 0;
			while(text != null && count < text.Length && char.IsWhiteSpace(text[text.Length - 1 - count]))
				count++;
			return count;
		}
	}

	public static class StringHelper {
		/// <summary>The column of an offset in a line, a tab taking the line to the next multiple of the tab size.</summary>
		public static int OffsetToTabColumn(string lineText, int tabSize, int offset) {
			int column = 0;
			for(int i = 0; i < offset && i < lineText.Length; i++)
				column = lineText[i] == '\t' && tabSize > 0 ? (column / tabSize + 1) * tabSize : column + 1;
			return column;
		}
	}
}
