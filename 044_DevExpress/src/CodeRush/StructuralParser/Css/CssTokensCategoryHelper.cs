using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser.Css
{
	/// <summary>
	/// Splits a style sheet into the tokens the editor colours: selectors, property names and
	/// values, strings, comments, at-rules and !important (keywords), and the punctuation between
	/// them. A block opened after a grouping at-rule (@media, @supports, ...) holds rules, any other
	/// block declarations.
	/// </summary>
	public class CssTokensCategoryHelper : ITokenCategoryHelper
	{
		public const int Text = 1, Selector = 2, PropertyName = 3, PropertyValue = 4, StringValue = 5, Comment = 6, Keyword = 7, Operator = 8;

		public TokenCollection GetTokens(string text)
		{
			TextScanner s = new TextScanner(text);
			// true: the block holds declarations; false: it holds rules (the sheet itself is one).
			Stack<bool> blocks = new Stack<bool>();
			bool inValue = false, atRule = false, groupingAtRule = false;
			s.Mark();
			while (!s.AtEnd)
			{
				bool declarations = blocks.Count > 0 && blocks.Peek();
				char c = s.Current;
				if (char.IsWhiteSpace(c))
				{
					s.SkipWhiteSpace();
					s.AddToken(Text);
				}
				else if (c == '/' && s.Peek(1) == '*')
				{
					s.Advance(2);
					int end = s.IndexOf("*/");
					s.AdvanceTo(end < 0 ? -1 : end + 2);
					s.AddToken(Comment);
				}
				else if (c == '"' || c == '\'')
				{
					s.Advance();
					while (!s.AtEnd && s.Current != c && s.Current != '\n')
					{
						if (s.Current == '\\')
							s.Advance();
						s.Advance();
					}
					s.Advance();
					s.AddToken(StringValue);
				}
				else if (c == '@' || (c == '!' && inValue))
				{
					s.Advance();
					while (char.IsLetterOrDigit(s.Current) || s.Current == '-' || s.Current == '_')
						s.Advance();
					if (c == '@')
					{
						atRule = true;
						string name = s.MarkedText.ToLowerInvariant();
						groupingAtRule = name == "@media" || name == "@supports" || name == "@document" || name == "@layer" || name == "@container" || name == "@-moz-document";
					}
					s.AddToken(Keyword);
				}
				else if (c == '{' || c == '}' || c == ';' || (c == ':' && declarations && !inValue) || (c == ',' && !declarations))
				{
					s.Advance();
					if (c == '{')
					{
						blocks.Push(!(atRule && groupingAtRule));
						atRule = groupingAtRule = false;
						inValue = false;
					}
					else if (c == '}')
					{
						if (blocks.Count > 0)
							blocks.Pop();
						inValue = false;
					}
					else if (c == ';')
					{
						inValue = false;
						atRule = groupingAtRule = false;
					}
					else if (c == ':')
						inValue = true;
					s.AddToken(Operator);
				}
				else
				{
					while (!s.AtEnd && !IsBreak(s, declarations, inValue))
						s.Advance();
					s.AddToken(atRule ? PropertyValue : !declarations ? Selector : inValue ? PropertyValue : PropertyName);
				}
			}
			return s.Tokens;
		}
		static bool IsBreak(TextScanner s, bool declarations, bool inValue)
		{
			char c = s.Current;
			if (c == '{' || c == '}' || c == ';' || c == '"' || c == '\'' || (c == '/' && s.Peek(1) == '*'))
				return true;
			if (declarations)
				return inValue ? c == '!' || char.IsWhiteSpace(c) : c == ':' || char.IsWhiteSpace(c);
			return c == ',' || c == '@';
		}

		public string GetTokenCategory(Token token)
		{
			switch (token == null ? 0 : token.Type)
			{
				case Selector: return "CSS Selector";
				case PropertyName: return "CSS Property Name";
				case PropertyValue: return "CSS Property Value";
				case StringValue: return "CSS String Value";
				case Comment: return "CSS Comment";
				case Keyword: return "CSS Keyword";
				case Operator: return "Operator";
				default: return "Plain Text";
			}
		}
	}
}
