using System;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using RoslynCS = Microsoft.CodeAnalysis.CSharp;
using RoslynVB = Microsoft.CodeAnalysis.VisualBasic;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// Splits code of one language into tokens and names each token's colouring category, as
	/// LanguageParserBase.GetTokenCategory does: "Keyword", "Operator", "String", "Number",
	/// "Comment", "Preprocessor Keyword", "Identifier" or "Text".
	/// </summary>
	public interface ITokenCategoryHelper
	{
		TokenCollection GetTokens(string text);
		string GetTokenCategory(Token token);
	}

	public static class TokenCategoryHelperFactory
	{
		/// <summary>The helper of C# or Visual Basic (read by Roslyn's lexers), HTML, XML or CSS; null for other languages.</summary>
		public static ITokenCategoryHelper CreateHelper(ParserLanguageID languageID)
		{
			if (languageID == ParserLanguageID.CSharp)
				return new RoslynTokenCategoryHelper(false);
			if (languageID == ParserLanguageID.VisualBasic)
				return new RoslynTokenCategoryHelper(true);
			if (languageID == ParserLanguageID.Html)
				return new Html.HtmlTokensCategoryHelper();
			if (languageID == ParserLanguageID.Xml || languageID == ParserLanguageID.Xaml)
				return new Xml.XmlTokensCategoryHelper();
			if (languageID == ParserLanguageID.Css)
				return new Css.CssTokensCategoryHelper();
			return null;
		}
	}

	/// <summary>
	/// Token types are the lexer's syntax kinds; comments and directives, which the lexer keeps as
	/// trivia, become tokens of their own, in text order.
	/// </summary>
	class RoslynTokenCategoryHelper : ITokenCategoryHelper
	{
		readonly bool _IsBasic;

		public RoslynTokenCategoryHelper(bool isBasic)
		{
			_IsBasic = isBasic;
		}

		public TokenCollection GetTokens(string text)
		{
			TokenCollection result = new TokenCollection();
			if (string.IsNullOrEmpty(text))
				return result;
			SourceText source = SourceText.From(text);
			foreach (SyntaxToken token in _IsBasic ? RoslynVB.SyntaxFactory.ParseTokens(text) : RoslynCS.SyntaxFactory.ParseTokens(text))
			{
				AddTrivia(result, source, token.LeadingTrivia);
				if (token.Span.Length > 0)
					result.Add(CreateToken(source, token.Span, token.RawKind, token.Text));
				AddTrivia(result, source, token.TrailingTrivia);
			}
			return result;
		}
		void AddTrivia(TokenCollection result, SourceText source, SyntaxTriviaList trivia)
		{
			foreach (SyntaxTrivia item in trivia)
				if (IsComment(item.RawKind) || item.IsDirective)
					result.Add(CreateToken(source, item.Span, item.RawKind, item.ToFullString().TrimEnd('\r', '\n')));
		}
		static Token CreateToken(SourceText source, TextSpan span, int type, string value)
		{
			LinePositionSpan lines = source.Lines.GetLinePositionSpan(span);
			return new Token(span.Start, span.End, lines.Start.Line + 1, lines.Start.Character + 1, lines.End.Line + 1, lines.End.Character + 1, type, value);
		}

		bool IsComment(int kind)
		{
			if (_IsBasic)
				return kind == (int)RoslynVB.SyntaxKind.CommentTrivia || kind == (int)RoslynVB.SyntaxKind.DocumentationCommentTrivia;
			return kind == (int)RoslynCS.SyntaxKind.SingleLineCommentTrivia || kind == (int)RoslynCS.SyntaxKind.MultiLineCommentTrivia
				|| kind == (int)RoslynCS.SyntaxKind.SingleLineDocumentationCommentTrivia || kind == (int)RoslynCS.SyntaxKind.MultiLineDocumentationCommentTrivia;
		}

		public string GetTokenCategory(Token token)
		{
			if (token == null)
				return "Text";
			int kind = token.Type;
			if (IsComment(kind))
				return "Comment";
			if (_IsBasic)
			{
				RoslynVB.SyntaxKind vbKind = (RoslynVB.SyntaxKind)kind;
				if (RoslynVB.SyntaxFacts.IsKeywordKind(vbKind))
					return "Keyword";
				if (RoslynVB.SyntaxFacts.IsPunctuation(vbKind))
					return "Operator";
				if (vbKind == RoslynVB.SyntaxKind.StringLiteralToken || vbKind == RoslynVB.SyntaxKind.CharacterLiteralToken || vbKind == RoslynVB.SyntaxKind.InterpolatedStringTextToken)
					return "String";
				if (vbKind == RoslynVB.SyntaxKind.IntegerLiteralToken || vbKind == RoslynVB.SyntaxKind.FloatingLiteralToken || vbKind == RoslynVB.SyntaxKind.DecimalLiteralToken || vbKind == RoslynVB.SyntaxKind.DateLiteralToken)
					return "Number";
				if (RoslynVB.SyntaxFacts.IsPreprocessorDirective(vbKind))
					return "Preprocessor Keyword";
				if (vbKind == RoslynVB.SyntaxKind.IdentifierToken)
					return "Identifier";
				return "Text";
			}
			RoslynCS.SyntaxKind csKind = (RoslynCS.SyntaxKind)kind;
			if (RoslynCS.SyntaxFacts.IsKeywordKind(csKind))
				return "Keyword";
			if (RoslynCS.SyntaxFacts.IsPunctuation(csKind))
				return "Operator";
			if (csKind == RoslynCS.SyntaxKind.StringLiteralToken || csKind == RoslynCS.SyntaxKind.CharacterLiteralToken || csKind == RoslynCS.SyntaxKind.InterpolatedStringTextToken)
				return "String";
			if (csKind == RoslynCS.SyntaxKind.NumericLiteralToken)
				return "Number";
			if (RoslynCS.SyntaxFacts.IsPreprocessorDirective(csKind))
				return "Preprocessor Keyword";
			if (csKind == RoslynCS.SyntaxKind.IdentifierToken)
				return "Identifier";
			return "Text";
		}
	}
}
