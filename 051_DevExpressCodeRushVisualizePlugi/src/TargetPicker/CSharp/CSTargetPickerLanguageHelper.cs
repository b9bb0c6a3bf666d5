/*
 * C# language hooks for the target picker, built on Roslyn syntax and semantic models.
 * GetUsedLocalSymbols collects the locals that a node refers to. GetChildNodes passes them to
 * DeclarationIsUsed to drop the sibling statements up to the last declaration of such a local.
 * GetTriviaInsertionInfos turns comments, directives and line breaks into candidate positions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.CSharp;
using DevExpress.CodeAnalysis.TargetPicker;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace DevExpress.CodeRush.VisualizePlugins.TargetPicker.CSharp {
	public class CSTargetPickerLanguageHelper : TargetPickerLanguageHelper {
		public CSTargetPickerLanguageHelper(IInsertionPositionInfoProvider provider) : base(provider) { }
		public override bool IsTypeDeclaration(SyntaxNode node) => node is TypeDeclarationSyntax;
		/// <summary>
		/// Each identifier is bound speculatively as an expression at its own start. With a null
		/// semantic model every lookup yields null, so the result is empty. A null node gives null
		/// rather than an empty sequence.
		/// </summary>
		public override IEnumerable<Microsoft.CodeAnalysis.ILocalSymbol> GetUsedLocalSymbols(SyntaxNode node, SemanticModel semantic) {
			if(node == null)
				return null;
			return node
				.DescendantNodes()
				.OfType<IdentifierNameSyntax>()
				.Select(i => semantic?.GetSpeculativeSymbolInfo(i.SpanStart, i, SpeculativeBindingOption.BindAsExpression).Symbol)
				.Where(s => s != null)
				.OfType<Microsoft.CodeAnalysis.ILocalSymbol>();
		}
		public override IEnumerable<SyntaxNode> GetChildNodes(SyntaxNode node, SemanticModel semantic, IEnumerable<Microsoft.CodeAnalysis.ILocalSymbol> usedSymbols) {
			if(node == null || node.Parent == null)
				return new SyntaxNode[0];
			if(usedSymbols == null)
				return new SyntaxNode[0];
			// Base lists, and the resource declaration of a using statement, are never returned as
			// candidates.
			IEnumerable<SyntaxNode> childNodes = node.Parent.ChildNodes().Where(child => {
				if(child.IsKind(SyntaxKind.BaseList))
					return false;
				if(node.Parent is UsingStatementSyntax && child.IsKind(SyntaxKind.VariableDeclaration))
					return false;
				return true;
			});
			// Takes the last local declaration among the siblings, other than node itself, that
			// declares a used local. For siblings "int x", "int y", node and C, where node uses x,
			// this picks "int x" and the result is "int y", node, C.
			var lastUsedDeclaration = childNodes
				.OfType<LocalDeclarationStatementSyntax>()
				.Where(n => n != node)
				.LastOrDefault(localDeclaration => DeclarationIsUsed(localDeclaration, semantic, usedSymbols));
			if(lastUsedDeclaration == null)
				return childNodes;
			return childNodes.SkipWhile(child => child != lastUsedDeclaration).Skip(1);
		}
		public override IEnumerable<IInsertionPositionInfo> GetTriviaInsertionInfos(SyntaxTriviaList trivias) {
			var valuableTrivias = trivias.Where(tr => tr.IsAnyCommentTrivia() || tr.IsDirective || tr.IsKind(SyntaxKind.EndOfLineTrivia)).ToList();
			for(int i = 0; i < valuableTrivias.Count; i++) {
				var trivia = valuableTrivias[i];
				// Missing neighbours are default trivia of kind None, so none of the IsKind checks
				// below match them.
				var prevTrivia = i >= 1 ? valuableTrivias[i - 1] : default(SyntaxTrivia);
				var prevPrevTrivia = i >= 2 ? valuableTrivias[i - 2] : default(SyntaxTrivia);
				if(trivia.IsDirective) {
					yield return CreateInsertionInfo(trivia.SpanStart, false, false);
				}
				if(IsDocComment(trivia)) {
					SyntaxNode structure = trivia.GetStructure();
					// A doc comment uses the start of its structure's full span when a structure
					// exists.
					int positionStart = structure?.FullSpan.Start ?? trivia.SpanStart;
					yield return CreateInsertionInfo(positionStart, false, false);
				}
				if(trivia.IsKind(SyntaxKind.MultiLineCommentTrivia)) {
					yield return CreateInsertionInfo(trivia.SpanStart, false, true);
				}
				// Only the first line of a run of single-line comments yields a position. For "//
				// a", line break, "// b", the second comment is skipped because its two
				// predecessors are a line break and a single-line comment.
				if(trivia.IsKind(SyntaxKind.SingleLineCommentTrivia) && (!prevTrivia.IsKind(SyntaxKind.EndOfLineTrivia) || !prevPrevTrivia.IsKind(SyntaxKind.SingleLineCommentTrivia))) {
					yield return CreateInsertionInfo(trivia.SpanStart, false, true);
				}
				if(trivia.IsKind(SyntaxKind.EndOfLineTrivia)) {
					if(prevTrivia.IsKind(SyntaxKind.EndOfLineTrivia) && prevPrevTrivia.IsCommentTrivia())
						yield return CreateInsertionInfo(trivia.SpanStart, false, true);
					if(!prevTrivia.IsKind(SyntaxKind.EndOfLineTrivia) && !prevTrivia.IsCommentTrivia())
						yield return CreateInsertionInfo(trivia.SpanStart, false, true);
				}
			}
		}
		public override bool IsDocComment(SyntaxTrivia trivia) => trivia.IsDocumentationCommentTrivia();
		bool DeclarationIsUsed(LocalDeclarationStatementSyntax localDeclaration, SemanticModel semantic, IEnumerable<Microsoft.CodeAnalysis.ILocalSymbol> usedSymbols) {
			if(localDeclaration == null || localDeclaration.Declaration == null)
				return false;
			if(semantic == null || usedSymbols == null)
				return false;
			return localDeclaration.Declaration.Variables.Any(v => {
				Microsoft.CodeAnalysis.ISymbol symbol = semantic.GetDeclaredSymbol(v);
				if(symbol == null)
					return false;
				return usedSymbols.Contains(symbol);
			});
		}
	}
}
