using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace DevExpress.CodeRush.StructuralParser.JavaScript
{
	/// <summary>
	/// The JavaScript language's words and tokens: its reserved words, its numeric literals, and a
	/// script split into keywords, identifiers, numbers, strings (template and regular-expression
	/// literals too), comments and operators, as the editor colours them.
	/// </summary>
	public static class JavaScriptTokensHelper
	{
		public const int Text = 1, Keyword = 2, Identifier = 3, Number = 4, String = 5, Comment = 6, Operator = 7;

		static readonly HashSet<string> _Keywords = new HashSet<string> {
			"await", "break", "case", "catch", "class", "const", "continue", "debugger", "default", "delete", "do",
			"else", "enum", "export", "extends", "false", "finally", "for", "function", "if", "implements", "import",
			"in", "instanceof", "interface", "let", "new", "null", "package", "private", "protected", "public",
			"return", "static", "super", "switch", "this", "throw", "true", "try", "typeof", "var", "void",
			"while", "with", "yield"
		};
		static readonly Regex _Number = new Regex(@"^(0[xX][0-9a-fA-F](_?[0-9a-fA-F])*n?|0[bB][01](_?[01])*n?|0[oO][0-7](_?[0-7])*n?|[0-9](_?[0-9])*n|([0-9](_?[0-9])*(\.([0-9](_?[0-9])*)?)?|\.[0-9](_?[0-9])*)([eE][+-]?[0-9](_?[0-9])*)?)$");

		public static bool IsKeyword(string word)
		{
			return word != null && _Keywords.Contains(word);
		}
		public static bool IsNumber(string text)
		{
			return text != null && _Number.IsMatch(text);
		}

		public static string GetTokenCategory(Token token)
		{
			switch (token == null ? 0 : token.Type)
			{
				case Keyword: return "Keyword";
				case Identifier: return "Identifier";
				case Number: return "Number";
				case String: return "String";
				case Comment: return "Comment";
				case Operator: return "Operator";
				default: return "Plain Text";
			}
		}

		public static TokenCollection GetTokens(string text)
		{
			TextScanner s = new TextScanner(text);
			// Whether a '/' here divides (after a value) or starts a regular expression.
			bool afterValue = false;
			s.Mark();
			while (!s.AtEnd)
			{
				char c = s.Current;
				if (char.IsWhiteSpace(c))
				{
					s.SkipWhiteSpace();
					s.AddToken(Text);
					continue;
				}
				if (c == '/' && s.Peek(1) == '/')
				{
					while (!s.AtEnd && s.Current != '\n' && s.Current != '\r')
						s.Advance();
					s.AddToken(Comment);
					continue;
				}
				if (c == '/' && s.Peek(1) == '*')
				{
					s.Advance(2);
					int end = s.IndexOf("*/");
					s.AdvanceTo(end < 0 ? -1 : end + 2);
					s.AddToken(Comment);
					continue;
				}
				if (c == '"' || c == '\'' || c == '`' || (c == '/' && !afterValue))
				{
					ReadQuoted(s, c);
					s.AddToken(String);
					afterValue = true;
					continue;
				}
				if (char.IsDigit(c) || (c == '.' && char.IsDigit(s.Peek(1))))
				{
					while (char.IsLetterOrDigit(s.Current) || s.Current == '_' || s.Current == '.'
						|| ((s.Current == '+' || s.Current == '-') && (s.Peek(-1) == 'e' || s.Peek(-1) == 'E') && !s.MarkedText.StartsWith("0x") && !s.MarkedText.StartsWith("0X")))
						s.Advance();
					s.AddToken(IsNumber(s.MarkedText) ? Number : Text);
					afterValue = true;
					continue;
				}
				if (char.IsLetter(c) || c == '_' || c == '$')
				{
					while (char.IsLetterOrDigit(s.Current) || s.Current == '_' || s.Current == '$')
						s.Advance();
					string word = s.MarkedText;
					bool keyword = IsKeyword(word);
					afterValue = !keyword || word == "this" || word == "super" || word == "true" || word == "false" || word == "null";
					s.AddToken(keyword ? Keyword : Identifier);
					continue;
				}
				s.Advance();
				afterValue = c == ')' || c == ']' || c == '}';
				s.AddToken(Operator);
			}
			return s.Tokens;
		}
		/// <summary>Reads a string, template or regular-expression literal, with its escapes (and a regular expression's classes and flags).</summary>
		static void ReadQuoted(TextScanner s, char quote)
		{
			bool inClass = false;
			s.Advance();
			while (!s.AtEnd)
			{
				char c = s.Current;
				if (c == '\\')
				{
					s.Advance(2);
					continue;
				}
				if ((c == '\n' || c == '\r') && quote != '`')
					return;
				s.Advance();
				if (quote == '/' && c == '[')
					inClass = true;
				else if (quote == '/' && c == ']')
					inClass = false;
				else if (c == quote && !inClass)
					break;
			}
			if (quote == '/')
				while (char.IsLetter(s.Current))
					s.Advance();
		}
	}
}
