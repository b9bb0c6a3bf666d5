using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// Text helpers shared by the code that compares and reports on source text.
	/// </summary>
	public static class StringHelper
	{
		/// <summary>
		/// The lines of text, split at "\r\n", "\n" or "\r" (terminators not kept). With
		/// removeLastIfEmpty, the empty line after a final terminator is dropped.
		/// </summary>
		public static string[] SplitLines(string text, bool removeLastIfEmpty)
		{
			List<string> lines = new List<string>();
			if (text == null)
				return lines.ToArray();
			int start = 0;
			for (int i = 0; i < text.Length; i++)
			{
				char ch = text[i];
				if (ch != '\r' && ch != '\n')
					continue;
				lines.Add(text.Substring(start, i - start));
				if (ch == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
					i++;
				start = i + 1;
			}
			lines.Add(text.Substring(start));
			if (removeLastIfEmpty && lines.Count > 1 && lines[lines.Count - 1].Length == 0)
				lines.RemoveAt(lines.Count - 1);
			return lines.ToArray();
		}
	}
}
