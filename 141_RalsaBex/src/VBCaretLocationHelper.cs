using System;
using DevExpress.CodeRush.Core;

namespace RalsaBex
{
	/// <summary>Where the caret is in a line of Visual Basic code, from the text left of it.</summary>
	public static class VBCaretLocationHelper
	{
		/// <summary>
		/// Classifies the caret from leftText alone: in a string, in a comment (' or REM), in a doc
		/// comment ('''), in a #Region line or another directive, else Unknown.
		/// </summary>
		public static CaretLocation GetCaretLocation(string leftText, string rightText)
		{
			if (string.IsNullOrEmpty(leftText))
				return CaretLocation.Unknown;
			string text = leftText.Trim();
			if (text.Length == 0)
				return CaretLocation.Unknown;
			if (text[0] == '#')
				return IsRegionStart(text) ? CaretLocation.InRegionDeclaration : CaretLocation.InDirective;
			bool inString = false;
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if (IsQuote(c))
				{
					// A doubled quote inside a string closes and reopens it: the caret stays inside.
					inString = !inString;
					continue;
				}
				if (inString)
					continue;
				if (IsApostrophe(c))
				{
					bool docComment = i == 0 && text.Length >= 3 && IsApostrophe(text[1]) && IsApostrophe(text[2]);
					return docComment ? CaretLocation.InDocComment : CaretLocation.InSingleLineComment;
				}
				if (IsRem(text, i))
					return CaretLocation.InSingleLineComment;
			}
			return inString ? CaretLocation.InStringQuotes : CaretLocation.Unknown;
		}

		static bool IsRegionStart(string text)
		{
			const string region = "#Region";
			if (!text.StartsWith(region, StringComparison.OrdinalIgnoreCase))
				return false;
			return text.Length == region.Length || char.IsWhiteSpace(text[region.Length]);
		}
		/// <summary>The REM keyword starts a comment: a whole word, followed by a space or the caret.</summary>
		static bool IsRem(string text, int index)
		{
			if (index + 3 > text.Length || string.Compare(text, index, "REM", 0, 3, StringComparison.OrdinalIgnoreCase) != 0)
				return false;
			if (index > 0 && (char.IsLetterOrDigit(text[index - 1]) || text[index - 1] == '_' || text[index - 1] == '.' || text[index - 1] == '['))
				return false;
			return index + 3 == text.Length || char.IsWhiteSpace(text[index + 3]);
		}
		// Visual Basic also reads the typographic quotes and apostrophes as its own.
		static bool IsQuote(char c)
		{
			return c == '"' || c == '\u201C' || c == '\u201D';
		}
		static bool IsApostrophe(char c)
		{
			return c == '\'' || c == '\u2018' || c == '\u2019';
		}
	}
}
