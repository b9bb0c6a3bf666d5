using DevExpress.CodeRush.StructuralParser;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Text;
using Token = DevExpress.CodeRush.StructuralParser.Token;

namespace RallaTo
{
	/// <summary>
	/// The tokens of C#, read by Roslyn's C# scanner: a token's type is its Roslyn SyntaxKind, a
	/// comment's is 151 (153 for an XML doc comment), as LanguageParserBase numbers comments, and a
	/// preprocessor directive is one token of its directive kind.
	/// </summary>
	public class CSharpTokens : LanguageTokensBase
	{
		public const int Comment = 151;
		public const int XmlDocComment = 153;
		static readonly CSharpTokens _Instance = new CSharpTokens();

		public static CSharpTokens Instance { get { return _Instance; } }

		/// <summary>A reserved or contextual keyword of C# (class, int, get, where ...).</summary>
		public override bool IsKeyword(string text)
		{
			if (string.IsNullOrEmpty(text))
				return false;
			return SyntaxFacts.GetKeywordKind(text) != SyntaxKind.None || SyntaxFacts.GetContextualKeywordKind(text) != SyntaxKind.None;
		}
		/// <summary>A name C# reads as an identifier: no reserved keyword unless escaped with '@'.</summary>
		public override bool IsIdentifier(string text)
		{
			if (string.IsNullOrEmpty(text))
				return false;
			if (text[0] == '@')
				return SyntaxFacts.IsValidIdentifier(text.Substring(1));
			return SyntaxFacts.IsValidIdentifier(text) && SyntaxFacts.GetKeywordKind(text) == SyntaxKind.None;
		}
		public override bool IsDirective(int tokenType)
		{
			return SyntaxFacts.IsPreprocessorDirective((SyntaxKind)tokenType);
		}
		/// <summary>Punctuation that operates on values: not the brackets, separators or the dot.</summary>
		public override bool IsOperator(int tokenType)
		{
			SyntaxKind kind = (SyntaxKind)tokenType;
			if (!SyntaxFacts.IsPunctuation(kind))
				return false;
			switch (kind)
			{
				case SyntaxKind.OpenParenToken:
				case SyntaxKind.CloseParenToken:
				case SyntaxKind.OpenBraceToken:
				case SyntaxKind.CloseBraceToken:
				case SyntaxKind.OpenBracketToken:
				case SyntaxKind.CloseBracketToken:
				case SyntaxKind.SemicolonToken:
				case SyntaxKind.CommaToken:
				case SyntaxKind.DotToken:
				case SyntaxKind.HashToken:
					return false;
			}
			return true;
		}
		public override bool IsStringLiteral(int tokenType)
		{
			SyntaxKind kind = (SyntaxKind)tokenType;
			return kind == SyntaxKind.StringLiteralToken || kind == SyntaxKind.CharacterLiteralToken
				|| kind == SyntaxKind.SingleLineRawStringLiteralToken || kind == SyntaxKind.MultiLineRawStringLiteralToken;
		}
		public override bool IsNumber(int tokenType)
		{
			return tokenType == (int)SyntaxKind.NumericLiteralToken;
		}
		public override bool IsComment(int tokenType)
		{
			return tokenType == Comment;
		}
		public override bool IsXmlDocComment(int tokenType)
		{
			return tokenType == XmlDocComment;
		}

		/// <summary>
		/// The tokens of the text in order, with its comments and directives among them, each with
		/// its position and its line and column (both from 1). Null for null or empty text.
		/// </summary>
		public TokenCollection GetTokens(string text)
		{
			if (string.IsNullOrEmpty(text))
				return null;
			SourceText source = SourceText.From(text);
			TokenCollection result = new TokenCollection();
			foreach (SyntaxToken token in SyntaxFactory.ParseTokens(text))
			{
				AddTrivia(result, source, token.LeadingTrivia);
				if (token.Kind() != SyntaxKind.EndOfFileToken)
					result.Add(CreateToken(source, token.Span, (int)token.Kind(), token.Text));
				AddTrivia(result, source, token.TrailingTrivia);
			}
			return result;
		}
		static void AddTrivia(TokenCollection result, SourceText source, SyntaxTriviaList trivia)
		{
			foreach (SyntaxTrivia item in trivia)
			{
				int type;
				switch (item.Kind())
				{
					case SyntaxKind.SingleLineCommentTrivia:
					case SyntaxKind.MultiLineCommentTrivia:
						type = Comment;
						break;
					case SyntaxKind.SingleLineDocumentationCommentTrivia:
					case SyntaxKind.MultiLineDocumentationCommentTrivia:
						type = XmlDocComment;
						break;
					default:
						if (!SyntaxFacts.IsPreprocessorDirective(item.Kind()))
							continue;
						type = (int)item.Kind();
						break;
				}
				string value = source.ToString(item.Span).TrimEnd('\r', '\n');
				result.Add(CreateToken(source, new TextSpan(item.Span.Start, value.Length), type, value));
			}
		}
		static Token CreateToken(SourceText source, TextSpan span, int type, string value)
		{
			LinePosition start = source.Lines.GetLinePosition(span.Start);
			LinePosition end = source.Lines.GetLinePosition(span.End);
			return new Token(span.Start, span.End, start.Line + 1, start.Character + 1, end.Line + 1, end.Character + 1, type, value);
		}
	}
}
