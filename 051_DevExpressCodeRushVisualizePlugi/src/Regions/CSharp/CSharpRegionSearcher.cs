/*
 * Finds C# #region/#endregion pairs inside the requested spans of an editor document and turns
 * each pair into a RegionInfo. A RegionInfo carries the trimmed name, the name and directive
 * spans, and the start and end line numbers. The syntax root is fetched synchronously, and a null
 * anywhere along that chain yields the shared empty result. Both directives of a pair match the
 * search, and overlapping spans can also reach the same pair, so a set of already-used nodes lets
 * each pair through only once.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Text;
using System;
using System.Linq;
using DevExpress.CodeAnalysis.Regions;

namespace DevExpress.CodeRush.VisualizePlugins.Regions.CSharp {
	using System.Collections.Generic;
	using System.ComponentModel.Composition;
	using DevExpress.CodeRush.TextEditor;
	using DevExpress.CodeAnalysis.Workspaces;
	using Microsoft.CodeAnalysis;

	[Export(typeof(RegionSearcher))]
	internal sealed class CSharpRegionSearcher : RegionSearcher {
		public override string Language {
			get { return "C#"; }
		}
		public override IReadOnlyList<RegionInfo> GetInfos(ITextDocument textDocument, IReadOnlyList<Microsoft.CodeAnalysis.Text.TextSpan> spans) {
			// This blocks the calling thread until the syntax tree is available.
			var root = textDocument?.GetCodeAnalysisDocument()?.GetSyntaxRootAsync()?.ConfigureAwait(false).GetAwaiter().GetResult();
			if(root == null)
				return EmptyResult;

			var spansCount = spans.Count;
			HashSet<SyntaxNode> used = new HashSet<SyntaxNode>();
			List<RegionInfo> res = new List<RegionInfo>();
			for(int i = 0; i < spansCount; i++) {
				var nodes = root.DescendantNodesAndSelf(spans[i], descendIntoTrivia: true)
					.Where(n => IsRegion(n)); //all like [#region] ... [#endregion]
				foreach(var node in nodes) {
					var related = ((DirectiveTriviaSyntax)node).GetRelatedDirectives();
					if(related == null)
						continue;

					// Only a plain pair is accepted: exactly two related directives, with the
					// first being the #region directive.
					if(related.Count != 2)
						continue;
					var regionNode = related[0] as RegionDirectiveTriviaSyntax;
					var end = related[1];
					if(regionNode == null || end == null)
						continue;
					// Because of the short-circuit, a pair is rejected as soon as its #region
					// directive has been seen before.
					if(!used.Add(regionNode) || !used.Add(end))
						continue;

					// The region's name text is stored as leading trivia of the end-of-directive
					// token.
					var eolToken = regionNode.EndOfDirectiveToken;
					if(!eolToken.HasLeadingTrivia)
						continue;
					var leadingTrivias = eolToken.LeadingTrivia;

					var eqTrivia = leadingTrivias.ToFullString();
					var trimmedStart = eqTrivia.TrimStart();
					var trimmed = trimmedStart.TrimEnd();
					var nameSpan = leadingTrivias.Span;
					// The span is shifted past the leading whitespace and cut to the trimmed
					// length. For example, " Fields  " has length 9, and trimming its start gives
					// length 8. The span therefore starts 1 later and is 6 long.
					nameSpan = new Microsoft.CodeAnalysis.Text.TextSpan(nameSpan.Start + (eqTrivia.Length - trimmedStart.Length), trimmed.Length);

					if(string.IsNullOrEmpty(eqTrivia))
						continue;

					var sourceText = root.SyntaxTree.GetText();
					// Roslyn line numbers are zero-based and are taken from where each directive
					// starts.
					int startLine = sourceText.Lines.GetLinePosition(regionNode.Span.Start).Line;
					int endLine = sourceText.Lines.GetLinePosition(end.Span.Start).Line;
					res.Add(new RegionInfo(trimmed, nameSpan, regionNode.Span, startLine, end.Span, endLine));
				}
			}
			return res.AsReadOnly();
		}

		private bool IsRegion(SyntaxNode node) {
			var ck = node.Kind();
			return ck == SyntaxKind.RegionDirectiveTrivia || ck == SyntaxKind.EndRegionDirectiveTrivia;
		}
	}
}
