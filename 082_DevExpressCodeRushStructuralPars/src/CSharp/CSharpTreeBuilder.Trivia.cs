using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace DevExpress.CodeRush.StructuralParser.CSharp
{
	/// <summary>
	/// Comments and regions. A comment stands among the nodes of the innermost element that
	/// holds it, in the order of the text; a documentation comment is also linked to the
	/// declaration that follows it. Regions are collected under the file's region root.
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
						AddComment(trivia, new Comment(), CommentType.MultiLine, text.Substring(2, Math.Max(0, text.Length - (text.EndsWith("*/", StringComparison.Ordinal) ? 4 : 2))));
						break;
					case SyntaxKind.SingleLineDocumentationCommentTrivia:
					case SyntaxKind.MultiLineDocumentationCommentTrivia:
						AddComment(trivia, new XmlDocComment(), trivia.IsKind(SyntaxKind.SingleLineDocumentationCommentTrivia) ? CommentType.SingleLine : CommentType.MultiLine, GetDocText(trivia));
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
				}
			}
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
			// A documentation comment's span ends after its last line break.
			string full = trivia.ToFullString();
			int end = trivia.Span.Start + full.TrimEnd('\r', '\n', ' ', '\t').Length;
			Microsoft.CodeAnalysis.Text.TextSpan span = Microsoft.CodeAnalysis.Text.TextSpan.FromBounds(trivia.Span.Start, Math.Max(trivia.Span.Start, end));
			comment.SetRange(GetRange(span));
			comment.StartPos = span.Start;
			comment.EndPos = span.End;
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
