namespace DevExpress.CodeRush.StructuralParser.Html
{
	/// <summary>The markup a text is read as: HTML (with ASP.NET code blocks), XML, or HTML with Razor code.</summary>
	public enum LanguageKind
	{
		Html,
		Xml,
		XML = Xml,
		HtmlRazorCS
	}

	/// <summary>
	/// Splits markup into the tokens the editor colours: tag delimiters, element and attribute
	/// names, attribute values, comments, entities and text. Server code (&lt;% %&gt; blocks in
	/// HTML, @ expressions and blocks in Razor) is read by the C# or Visual Basic token helper, its
	/// token types raised by CodeTypeBase (C#) or BasicCodeTypeBase.
	/// </summary>
	public static class HtmlTokensHelper
	{
		public const int Text = 1, TagDelimiter = 2, ElementName = 3, AttributeName = 4, Operator = 5, AttributeValue = 6,
			Comment = 7, Entity = 8, ServerSideScript = 9;
		public const int CodeTypeBase = 100000, BasicCodeTypeBase = 200000;

		public static TokenCollection GetTokens(string text)
		{
			return GetTokens(text, LanguageKind.Html);
		}
		public static TokenCollection GetTokens(string text, LanguageKind kind)
		{
			return GetTokens(text, kind, DotNetLanguageType.CSharp);
		}
		public static TokenCollection GetTokens(string text, LanguageKind kind, DotNetLanguageType codeLanguage)
		{
			return new MarkupScanner(text, kind, codeLanguage).Read();
		}

		public static string GetTokenCategory(Token token)
		{
			if (token == null)
				return "Plain Text";
			if (token.Type >= BasicCodeTypeBase)
				return CodeCategory(ParserLanguageID.VisualBasic, token, BasicCodeTypeBase);
			if (token.Type >= CodeTypeBase)
				return CodeCategory(ParserLanguageID.CSharp, token, CodeTypeBase);
			switch (token.Type)
			{
				case TagDelimiter: return "HTML Tag Delimiter";
				case ElementName: return "HTML Element Name";
				case AttributeName: return "HTML Attribute Name";
				case Operator: return "HTML Operator";
				case AttributeValue: return "HTML Attribute Value";
				case Comment: return "HTML Comment";
				case Entity: return "HTML Entity";
				case ServerSideScript: return "HTML Server-Side Script";
				default: return "Plain Text";
			}
		}
		static string CodeCategory(ParserLanguageID language, Token token, int typeBase)
		{
			Token code = new Token(token.StartPosition, token.EndPosition, token.Line, token.Column, token.EndLine, token.EndColumn, token.Type - typeBase, token.Value);
			return TokenCategoryHelperFactory.CreateHelper(language).GetTokenCategory(code);
		}

		class MarkupScanner
		{
			readonly TextScanner _Scanner;
			readonly LanguageKind _Kind;
			readonly DotNetLanguageType _CodeLanguage;

			public MarkupScanner(string text, LanguageKind kind, DotNetLanguageType codeLanguage)
			{
				_Scanner = new TextScanner(text);
				_Kind = kind;
				_CodeLanguage = codeLanguage;
			}

			ITokenCategoryHelper CodeHelper => TokenCategoryHelperFactory.CreateHelper(_CodeLanguage == DotNetLanguageType.Basic ? ParserLanguageID.VisualBasic : ParserLanguageID.CSharp);
			int CodeBase => _CodeLanguage == DotNetLanguageType.Basic ? BasicCodeTypeBase : CodeTypeBase;

			public TokenCollection Read()
			{
				TextScanner s = _Scanner;
				s.Mark();
				while (!s.AtEnd)
				{
					if (s.StartsWith("<!--"))
						ReadDelimited("-->", Comment);
					else if (_Kind != LanguageKind.Xml && s.StartsWith("<%--"))
						ReadDelimited("--%>", Comment);
					else if (_Kind == LanguageKind.HtmlRazorCS && s.StartsWith("@*"))
						ReadDelimited("*@", Comment);
					else if (_Kind != LanguageKind.Xml && s.StartsWith("<%"))
						ReadAspCode();
					else if (_Kind == LanguageKind.HtmlRazorCS && s.Current == '@' && s.Peek(1) != '@' && (s.Peek(1) == '(' || s.Peek(1) == '{' || IsNameStart(s.Peek(1))))
						ReadRazorCode();
					else if (s.StartsWith("<![CDATA["))
						ReadDelimited("]]>", Text);
					else if (s.Current == '<' && (s.Peek(1) == '/' || s.Peek(1) == '?' || s.Peek(1) == '!' || IsNameStart(s.Peek(1))))
						ReadTag();
					else if (s.Current == '&')
						ReadEntity();
					else
						ReadText();
				}
				return s.Tokens;
			}

			static bool IsNameStart(char c) => char.IsLetter(c) || c == '_' || c == ':';
			static bool IsNameChar(char c) => char.IsLetterOrDigit(c) || c == '_' || c == ':' || c == '-' || c == '.';

			void ReadText()
			{
				TextScanner s = _Scanner;
				s.Advance();
				while (!s.AtEnd && s.Current != '<' && s.Current != '&' && !(_Kind == LanguageKind.HtmlRazorCS && s.Current == '@'))
					s.Advance();
				s.AddToken(Text);
			}
			void ReadDelimited(string end, int type)
			{
				TextScanner s = _Scanner;
				s.Advance();
				int index = s.IndexOf(end);
				s.AdvanceTo(index < 0 ? -1 : index + end.Length);
				s.AddToken(type);
			}
			void ReadEntity()
			{
				TextScanner s = _Scanner;
				s.Advance();
				if (s.Current == '#')
					s.Advance();
				int length = 0;
				while (char.IsLetterOrDigit(s.Current))
				{
					s.Advance();
					length++;
				}
				if (length > 0 && s.Current == ';')
				{
					s.Advance();
					s.AddToken(Entity);
				}
				else
					s.AddToken(Text);
			}
			void ReadAspCode()
			{
				TextScanner s = _Scanner;
				s.Advance(2);
				if (s.Current == '@' || s.Current == '=' || s.Current == ':' || s.Current == '#' || s.Current == '$')
					s.Advance();
				s.AddToken(ServerSideScript);
				int end = s.IndexOf("%>");
				s.AdvanceTo(end);
				s.AddNestedTokens(CodeHelper, CodeBase);
				if (end >= 0)
				{
					s.Advance(2);
					s.AddToken(ServerSideScript);
				}
			}
			/// <summary>@name(.name)* with calls and indexers, @( ... ) or @{ ... }: the @ and the braces are server-side script, the rest code.</summary>
			void ReadRazorCode()
			{
				TextScanner s = _Scanner;
				s.Advance();
				if (s.Current == '{' || s.Current == '(')
				{
					char open = s.Current, close = open == '{' ? '}' : ')';
					s.Advance();
					s.AddToken(ServerSideScript);
					SkipBalanced(open, close);
					s.AddNestedTokens(CodeHelper, CodeBase);
					if (s.Current == close)
					{
						s.Advance();
						s.AddToken(ServerSideScript);
					}
					return;
				}
				s.AddToken(ServerSideScript);
				while (IsNameStart(s.Current))
				{
					while (char.IsLetterOrDigit(s.Current) || s.Current == '_')
						s.Advance();
					while (s.Current == '(' || s.Current == '[')
					{
						char close = s.Current == '(' ? ')' : ']';
						char open = s.Current;
						s.Advance();
						SkipBalanced(open, close);
						if (s.Current == close)
							s.Advance();
					}
					if (s.Current == '.' && IsNameStart(s.Peek(1)))
						s.Advance();
					else
						break;
				}
				s.AddNestedTokens(CodeHelper, CodeBase);
			}
			/// <summary>Moves to the closing character that matches an opening one already passed, over nested pairs and quoted strings.</summary>
			void SkipBalanced(char open, char close)
			{
				TextScanner s = _Scanner;
				int depth = 0;
				while (!s.AtEnd)
				{
					char c = s.Current;
					if (c == '"' || c == '\'')
					{
						s.Advance();
						while (!s.AtEnd && s.Current != c && s.Current != '\n')
						{
							if (s.Current == '\\')
								s.Advance();
							s.Advance();
						}
					}
					else if (c == open)
						depth++;
					else if (c == close)
					{
						if (depth == 0)
							return;
						depth--;
					}
					s.Advance();
				}
			}
			void ReadTag()
			{
				TextScanner s = _Scanner;
				bool closing = s.Peek(1) == '/';
				bool instruction = s.Peek(1) == '?';
				s.Advance(closing || instruction || s.Peek(1) == '!' ? 2 : 1);
				s.AddToken(TagDelimiter);
				while (IsNameChar(s.Current))
					s.Advance();
				string name = s.MarkedText;
				s.AddToken(ElementName);
				while (!s.AtEnd)
				{
					s.SkipWhiteSpace();
					s.AddToken(Text);
					if (s.AtEnd)
						return;
					if (s.Current == '>' || s.StartsWith("/>") || s.StartsWith("?>"))
					{
						bool selfClosing = s.Current != '>';
						s.Advance(s.Current == '>' ? 1 : 2);
						s.AddToken(TagDelimiter);
						if (!closing && !selfClosing && _Kind != LanguageKind.Xml && IsRawTextElement(name))
							ReadRawText(name);
						return;
					}
					if (s.Current == '<')
					{
						if (_Kind != LanguageKind.Xml && s.StartsWith("<%"))
						{
							ReadAspCode();
							continue;
						}
						return;
					}
					if (s.Current == '=')
					{
						s.Advance();
						s.AddToken(Operator);
						s.SkipWhiteSpace();
						s.AddToken(Text);
						ReadAttributeValue();
					}
					else if (s.Current == '"' || s.Current == '\'')
						ReadAttributeValue();
					else
					{
						s.Advance();
						while (!s.AtEnd && !char.IsWhiteSpace(s.Current) && s.Current != '=' && s.Current != '>' && !s.StartsWith("/>") && s.Current != '<')
							s.Advance();
						s.AddToken(AttributeName);
					}
				}
			}
			void ReadAttributeValue()
			{
				TextScanner s = _Scanner;
				char quote = s.Current;
				if (quote == '"' || quote == '\'')
				{
					s.Advance();
					while (!s.AtEnd && s.Current != quote)
					{
						if (_Kind != LanguageKind.Xml && s.StartsWith("<%"))
						{
							s.AddToken(AttributeValue);
							ReadAspCode();
							continue;
						}
						s.Advance();
					}
					s.Advance();
				}
				else
					while (!s.AtEnd && !char.IsWhiteSpace(s.Current) && s.Current != '>')
						s.Advance();
				s.AddToken(AttributeValue);
			}
			static bool IsRawTextElement(string name)
			{
				return string.Equals(name, "script", System.StringComparison.OrdinalIgnoreCase) || string.Equals(name, "style", System.StringComparison.OrdinalIgnoreCase);
			}
			/// <summary>The text of a script or style element runs to its closing tag.</summary>
			void ReadRawText(string name)
			{
				TextScanner s = _Scanner;
				s.AdvanceTo(s.IndexOf("</" + name, true));
				s.AddToken(Text);
			}
		}
	}

	/// <summary>The HTML language's token helper (HTML with ASP.NET code blocks).</summary>
	public class HtmlTokensCategoryHelper : ITokenCategoryHelper
	{
		public TokenCollection GetTokens(string text)
		{
			return HtmlTokensHelper.GetTokens(text);
		}
		public string GetTokenCategory(Token token)
		{
			return HtmlTokensHelper.GetTokenCategory(token);
		}
	}
}
