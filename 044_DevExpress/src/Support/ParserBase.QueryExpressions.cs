using System;

namespace DevExpress.CodeRush.StructuralParser
{
	public abstract partial class ParserBase
	{
		/// <summary>
		/// Whether the line of text opens a query expression: its first word is "from" (C#), or
		/// "From" or "Aggregate", in any case, for Visual Basic.
		/// </summary>
		public virtual bool IsQueryExpressionStart(string text)
		{
			if (string.IsNullOrEmpty(text))
				return false;
			string trimmed = text.TrimStart();
			int end = 0;
			while (end < trimmed.Length && (char.IsLetterOrDigit(trimmed[end]) || trimmed[end] == '_'))
				end++;
			string word = trimmed.Substring(0, end);
			if (word == "from")
				return true;
			return Language == "Basic" && (string.Equals(word, "from", StringComparison.OrdinalIgnoreCase) || string.Equals(word, "aggregate", StringComparison.OrdinalIgnoreCase));
		}
	}
}
