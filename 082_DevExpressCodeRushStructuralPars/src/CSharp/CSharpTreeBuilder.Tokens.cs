using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeStyle.Formatting;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;

namespace DevExpress.CodeRush.StructuralParser.CSharp
{
	/// <summary>
	/// The tokens each declaration keeps (LanguageElement.Tokens): its own tokens that the cleanup rules look up
	/// (names, commas, braces, modifiers, =), each with the trivia after it up to the next token, read as spaces,
	/// line breaks and the comment and region elements the tree already holds.
	/// </summary>
	internal partial class CSharpTreeBuilder
	{
		readonly List<KeyValuePair<LanguageElement, SyntaxNode>> _TokenOwners = new List<KeyValuePair<LanguageElement, SyntaxNode>>();

		/// <summary>Notes the element's tokens to be read once the comments and regions are in the tree.</summary>
		void RecordTokens(LanguageElement element, SyntaxNode syntax)
		{
			_TokenOwners.Add(new KeyValuePair<LanguageElement, SyntaxNode>(element, syntax));
		}

		void AddTokens()
		{
			Dictionary<int, LanguageElement> support = new Dictionary<int, LanguageElement>();
			foreach (LanguageElement container in _Containers)
				foreach (object node in container.Nodes)
				{
					Comment comment = node as Comment;
					if (comment != null)
						support[comment.StartPos] = comment;
				}
			foreach (KeyValuePair<LanguageElement, SyntaxNode> owner in _TokenOwners)
			{
				LanguageElementTokens tokens = new LanguageElementTokens();
				foreach (SyntaxToken token in owner.Value.ChildTokens())
				{
					FormattingTokenType type;
					if (GetFormattingTokenType(token, out type))
						tokens.Add(type, ReadFormatting(token, support));
				}
				owner.Key.Tokens = tokens;
				// An enum item's last token, where its value or attributes (its details) end it: the formatting after the item.
				LanguageElement detail = owner.Key is EnumElement ? owner.Key.FirstDetail : null;
				if (detail != null)
					detail.Tokens = new LanguageElementTokens(FormattingTokenType.Ident, ReadFormatting(owner.Value.GetLastToken(), support));
			}
			_TokenOwners.Clear();
		}

		static bool GetFormattingTokenType(SyntaxToken token, out FormattingTokenType type)
		{
			switch (token.Kind())
			{
				case SyntaxKind.IdentifierToken:
					type = FormattingTokenType.Ident;
					return true;
				case SyntaxKind.CommaToken:
					type = FormattingTokenType.Comma;
					return true;
				case SyntaxKind.OpenBraceToken:
					type = FormattingTokenType.OpenBrace;
					return true;
				case SyntaxKind.InternalKeyword:
					type = FormattingTokenType.Internal;
					return true;
				case SyntaxKind.PrivateKeyword:
					type = FormattingTokenType.Private;
					return true;
				case SyntaxKind.EqualsToken:
					type = FormattingTokenType.Assign;
					return true;
			}
			type = FormattingTokenType.Ident;
			return false;
		}

		/// <summary>The trivia between the token and the next one: the token's trailing trivia, then the next token's leading trivia.</summary>
		FormattingElements ReadFormatting(SyntaxToken token, Dictionary<int, LanguageElement> support)
		{
			FormattingElements result = new FormattingElements();
			foreach (SyntaxTrivia trivia in token.TrailingTrivia)
				AddFormatting(result, trivia, support);
			foreach (SyntaxTrivia trivia in token.GetNextToken(true, true).LeadingTrivia)
				AddFormatting(result, trivia, support);
			return result;
		}

		void AddFormatting(FormattingElements result, SyntaxTrivia trivia, Dictionary<int, LanguageElement> support)
		{
			LanguageElement element;
			switch (trivia.Kind())
			{
				case SyntaxKind.WhitespaceTrivia:
					string text = trivia.ToString();
					result.Add(new FormattingElement(text.Trim('\t').Length == 0 ? FormattingElementType.Tab : FormattingElementType.WS, text.Length, false));
					break;
				case SyntaxKind.EndOfLineTrivia:
					result.Add(new FormattingElement(FormattingElementType.EOL));
					break;
				case SyntaxKind.RegionDirectiveTrivia:
					SourcePoint start = GetRange(trivia.GetStructure()).Start;
					if (_RegionRoot != null)
						foreach (LanguageElement region in _RegionRoot.AllChildren)
							if (region.Range.Start == start)
								result.Add(region);
					break;
				default:
					if (support.TryGetValue(trivia.FullSpan.Start, out element))
						result.Add(element);
					break;
			}
		}

		/// <summary>The ranges of a declaration's sealed and virtual / override / abstract keywords (safe rename takes an override keyword out).</summary>
		void SetModifierRange(AccessSpecifiedElement element, SyntaxToken modifier)
		{
			switch (modifier.Kind())
			{
				case SyntaxKind.SealedKeyword: element.SealedRange = GetRange(modifier.Span); break;
				case SyntaxKind.VirtualKeyword:
				case SyntaxKind.OverrideKeyword:
				case SyntaxKind.AbstractKeyword: element.VirtualOverrideAbstractRange = GetRange(modifier.Span); break;
			}
		}
	}
}
