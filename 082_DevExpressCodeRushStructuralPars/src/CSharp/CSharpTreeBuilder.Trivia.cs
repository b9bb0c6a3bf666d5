using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.StructuralParser.CSharp
{
	/// <summary>
	/// Comments, regions and compiler directives. A comment stands among the nodes of the innermost
	/// element that holds it, in the order of the text; a documentation comment is also linked to the
	/// declaration that follows it. Regions are collected under the file's region root, the other
	/// directives under its compiler directive root.
	/// </summary>
	internal partial class CSharpTreeBuilder
	{
		void AddTrivia(CompilationUnitSyntax unit)
		{
			Stack<RegionDirective> regions = new Stack<RegionDirective>();
			foreach (SyntaxTrivia trivia in unit.DescendantTrivia())
			{
				switch (trivia.Kind())
				{
					case SyntaxKind.SingleLineCommentTrivia:
						AddComment(trivia, new Comment(), CommentType.SingleLine, trivia.ToString().Substring(2));
						break;
					case SyntaxKind.MultiLineCommentTrivia:
						string text = trivia.ToString();
						Comment multiLine = new Comment();
						multiLine.IsUnfinished = text.Length < 4 || !text.EndsWith("*/", StringComparison.Ordinal);
						AddComment(trivia, multiLine, CommentType.MultiLine, text.Substring(2, Math.Max(0, text.Length - (text.EndsWith("*/", StringComparison.Ordinal) ? 4 : 2))));
						break;
					case SyntaxKind.SingleLineDocumentationCommentTrivia:
					case SyntaxKind.MultiLineDocumentationCommentTrivia:
						AddComment(trivia, ReadDocComment(trivia), trivia.IsKind(SyntaxKind.SingleLineDocumentationCommentTrivia) ? CommentType.SingleLine : CommentType.MultiLine, GetDocText(trivia));
						break;
					case SyntaxKind.RegionDirectiveTrivia:
						RegionDirectiveTriviaSyntax region = (RegionDirectiveTriviaSyntax)trivia.GetStructure();
						RegionDirective result = new RegionDirective();
						result.Name = region.EndOfDirectiveToken.LeadingTrivia.ToString().Trim();
						result.SetRange(GetRange(region));
						LanguageElement parent = regions.Count > 0 ? regions.Peek() : (LanguageElement)_RegionRoot;
						if (parent != null)
							parent.AddNode(result);
						regions.Push(result);
						break;
					case SyntaxKind.EndRegionDirectiveTrivia:
						if (regions.Count == 0)
							break;
						RegionDirective open = regions.Pop();
						open.SetRange(new SourceRange(open.Range.Start, GetRange(trivia.GetStructure()).End));
						break;
					default:
						if (trivia.IsDirective)
							AddDirective((DirectiveTriviaSyntax)trivia.GetStructure());
						break;
				}
			}
		}

		/// <summary>
		/// A compiler directive other than a region, added under the file's directive root in the
		/// order of the text: #define and #undef name their symbol, #if and #elif hold their
		/// condition and whether their branch is compiled.
		/// </summary>
		void AddDirective(DirectiveTriviaSyntax syntax)
		{
			if (DirectiveRoot == null)
				return;
			CompilerDirective directive;
			switch (syntax.Kind())
			{
				case SyntaxKind.DefineDirectiveTrivia:
					SyntaxToken defined = ((DefineDirectiveTriviaSyntax)syntax).Name;
					directive = Named(new DefineDirective(), defined);
					break;
				case SyntaxKind.UndefDirectiveTrivia:
					directive = Named(new UndefDirective(), ((UndefDirectiveTriviaSyntax)syntax).Name);
					break;
				case SyntaxKind.IfDirectiveTrivia:
					IfDirectiveTriviaSyntax ifSyntax = (IfDirectiveTriviaSyntax)syntax;
					IfDirective ifDirective = new IfDirective();
					ifDirective.Expression = ifSyntax.Condition.ToString();
					ifDirective.ExpressionValue = ifSyntax.BranchTaken;
					ifDirective.Name = ifDirective.Expression;
					ifDirective.NameRange = GetRange(ifSyntax.Condition);
					directive = ifDirective;
					break;
				case SyntaxKind.ElifDirectiveTrivia:
					ElifDirectiveTriviaSyntax elifSyntax = (ElifDirectiveTriviaSyntax)syntax;
					ElifDirective elifDirective = new ElifDirective();
					elifDirective.Expression = elifSyntax.Condition.ToString();
					elifDirective.ExpressionValue = elifSyntax.BranchTaken;
					elifDirective.Name = elifDirective.Expression;
					elifDirective.NameRange = GetRange(elifSyntax.Condition);
					directive = elifDirective;
					break;
				case SyntaxKind.ElseDirectiveTrivia:
					directive = new ElseDirective();
					break;
				case SyntaxKind.EndIfDirectiveTrivia:
					directive = new EndIfDirective();
					break;
				case SyntaxKind.PragmaWarningDirectiveTrivia:
				case SyntaxKind.PragmaChecksumDirectiveTrivia:
					SyntaxToken pragma = syntax.Kind() == SyntaxKind.PragmaWarningDirectiveTrivia ? ((PragmaWarningDirectiveTriviaSyntax)syntax).PragmaKeyword : ((PragmaChecksumDirectiveTriviaSyntax)syntax).PragmaKeyword;
					PragmaDirective pragmaDirective = new PragmaDirective();
					pragmaDirective.Text = _Text.ToString(TextSpan.FromBounds(pragma.Span.End, syntax.Span.End)).Trim();
					pragmaDirective.Name = pragmaDirective.Text;
					directive = pragmaDirective;
					break;
				case SyntaxKind.ErrorDirectiveTrivia:
					ErrorDirective error = new ErrorDirective();
					error.Expression = error.Name = GetMessage(syntax);
					directive = error;
					break;
				case SyntaxKind.WarningDirectiveTrivia:
					WarningDirective warning = new WarningDirective();
					warning.Text = warning.Name = GetMessage(syntax);
					directive = warning;
					break;
				case SyntaxKind.LineDirectiveTrivia:
					LineDirectiveTriviaSyntax lineSyntax = (LineDirectiveTriviaSyntax)syntax;
					LineDirective line = new LineDirective();
					if (lineSyntax.Line.IsKind(SyntaxKind.NumericLiteralToken))
						line.LineNumber = (int)lineSyntax.Line.Value;
					if (!lineSyntax.File.IsMissing && lineSyntax.File.IsKind(SyntaxKind.StringLiteralToken))
						line.FileName = lineSyntax.File.ValueText;
					line.Name = lineSyntax.Line.Text;
					directive = line;
					break;
				default:
					// #nullable, #r, #load and the directives Roslyn can't read: Name is the directive's text.
					directive = new CompilerDirective();
					directive.Name = syntax.ToString().Trim();
					break;
			}
			directive.SetRange(GetRange(syntax));
			DirectiveRoot.AddNode(directive);
		}

		T Named<T>(T directive, SyntaxToken name) where T : CompilerDirective
		{
			directive.Name = name.ValueText;
			if (!name.IsMissing)
				directive.NameRange = GetRange(name);
			return directive;
		}

		/// <summary>The message of a #error or #warning directive.</summary>
		static string GetMessage(DirectiveTriviaSyntax syntax)
		{
			return syntax.EndOfDirectiveToken.LeadingTrivia.ToString().Trim();
		}

		/// <summary>
		/// The documentation comment with its XML read by the registered XML doc parser, its elements
		/// placed in the document; an empty one where no XML doc parser is registered.
		/// </summary>
		XmlDocComment ReadDocComment(SyntaxTrivia trivia)
		{
			if (!ParserServices.HasXmlDocParser)
				return new XmlDocComment();
			string text = trivia.ToFullString();
			string prefix = "///";
			if (trivia.IsKind(SyntaxKind.MultiLineDocumentationCommentTrivia))
			{
				// The /** and */ marks read as spaces; each line's leading * is its prefix.
				int close = text.LastIndexOf("*/", StringComparison.Ordinal);
				if (close >= 3)
					text = "   " + text.Substring(3, close - 3) + "  " + text.Substring(close + 2);
				prefix = "*";
			}
			SourcePoint start = GetRange(new TextSpan(trivia.FullSpan.Start, 0)).Start;
			return ParserServices.XmlDocParser.ParseXmlDocComment(text, prefix, start.Line, start.Offset) ?? new XmlDocComment();
		}

		/// <summary>The text of a documentation comment, without the /// (or /** */) marks.</summary>
		static string GetDocText(SyntaxTrivia trivia)
		{
			string text = trivia.ToFullString();
			if (trivia.IsKind(SyntaxKind.MultiLineDocumentationCommentTrivia))
				return text.Trim().TrimStart('/', '*').TrimEnd('/', '*').Trim();
			StringBuilder result = new StringBuilder();
			foreach (string line in text.Split('\n'))
			{
				string trimmed = line.Trim();
				if (trimmed.StartsWith("///", StringComparison.Ordinal))
					trimmed = trimmed.Substring(3).Trim();
				if (trimmed.Length == 0)
					continue;
				if (result.Length > 0)
					result.Append(Environment.NewLine);
				result.Append(trimmed);
			}
			return result.ToString();
		}

		void AddComment(SyntaxTrivia trivia, Comment comment, CommentType type, string text)
		{
			comment.Name = text;
			comment.SetCommentType(type);
			// A documentation comment's span starts after its first /// and ends after its last line break.
			string full = trivia.ToFullString();
			int end = trivia.FullSpan.Start + full.TrimEnd('\r', '\n', ' ', '\t').Length;
			Microsoft.CodeAnalysis.Text.TextSpan span = Microsoft.CodeAnalysis.Text.TextSpan.FromBounds(trivia.FullSpan.Start, Math.Max(trivia.FullSpan.Start, end));
			comment.SetRange(GetRange(span));
			comment.StartPos = span.Start;
			comment.EndPos = span.End;
			if (Comments != null)
				Comments.Add(comment);
			LanguageElement container = FindContainer(comment.Range.Start);
			if (container == null)
				return;
			int index = 0;
			NodeList nodes = container.Nodes;
			while (index < nodes.Count && ((LanguageElement)nodes[index]).Range.Start < comment.Range.Start)
				index++;
			container.InsertNode(index, comment);
			XmlDocComment docComment = comment as XmlDocComment;
			if (docComment == null)
				return;
			// The documented declaration is the next node that is no comment.
			for (int i = index + 1; i < nodes.Count; i++)
			{
				if (nodes[i] is Comment)
					continue;
				AccessSpecifiedElement declaration = nodes[i] as AccessSpecifiedElement;
				if (declaration != null)
					declaration.SetDocComment(docComment);
				break;
			}
		}

		/// <summary>The innermost element holding nodes whose range holds the point (the first container where none does).</summary>
		LanguageElement FindContainer(SourcePoint point)
		{
			LanguageElement result = null;
			foreach (LanguageElement container in _Containers)
			{
				if (result == null)
				{
					result = container;
					continue;
				}
				SourceRange range = container.Range;
				if (!range.Contains(point))
					continue;
				SourceRange best = result.Range;
				if (result == _Containers[0] || best.Contains(range))
					result = container;
			}
			return result;
		}
	}
}
