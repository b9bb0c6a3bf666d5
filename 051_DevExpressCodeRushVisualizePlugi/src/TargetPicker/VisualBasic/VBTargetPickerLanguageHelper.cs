using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeAnalysis.TargetPicker;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace DevExpress.CodeRush.VisualizePlugins.TargetPicker.VisualBasic {
	/// <summary>
	/// The Visual Basic side of the target picker, in the C# helper's shape: a block's own begin and end statements (and a
	/// type's Inherits and Implements) are no places for code, and code goes after the last local declaration it uses.
	/// </summary>
	public class VBTargetPickerLanguageHelper : TargetPickerLanguageHelper {
		public VBTargetPickerLanguageHelper(IInsertionPositionInfoProvider provider) : base(provider) { }
		public override bool IsTypeDeclaration(SyntaxNode node) => node is TypeBlockSyntax || node is EnumBlockSyntax;
		public override IEnumerable<ILocalSymbol> GetUsedLocalSymbols(SyntaxNode node, SemanticModel semantic) {
			if (node == null)
				return null;
			return node
				.DescendantNodes()
				.OfType<IdentifierNameSyntax>()
				.Select(i => semantic?.GetSpeculativeSymbolInfo(i.SpanStart, i, SpeculativeBindingOption.BindAsExpression).Symbol)
				.Where(s => s != null)
				.OfType<ILocalSymbol>();
		}
		public override IEnumerable<SyntaxNode> GetChildNodes(SyntaxNode node, SemanticModel semantic, IEnumerable<ILocalSymbol> usedSymbols) {
			if (node == null || node.Parent == null || usedSymbols == null)
				return new SyntaxNode[0];
			SyntaxNode parent = node.Parent;
			IEnumerable<SyntaxNode> childNodes = parent.ChildNodes().Where(child => !IsBlockPart(parent, child));
			var lastUsedDeclaration = childNodes
				.OfType<LocalDeclarationStatementSyntax>()
				.Where(n => n != node)
				.LastOrDefault(localDeclaration => DeclarationIsUsed(localDeclaration, semantic, usedSymbols));
			if (lastUsedDeclaration == null)
				return childNodes;
			return childNodes.SkipWhile(child => child != lastUsedDeclaration).Skip(1);
		}
		/// <summary>A block's begin statement (its first child: Class, Sub, If, For, Using...), its end (End, Next, Loop), and a type's Inherits and Implements.</summary>
		static bool IsBlockPart(SyntaxNode parent, SyntaxNode child) {
			if (child is InheritsOrImplementsStatementSyntax || child is EndBlockStatementSyntax || child is NextStatementSyntax || child is LoopStatementSyntax)
				return true;
			return !(parent is CompilationUnitSyntax) && parent.Kind().ToString().EndsWith("Block") && child == parent.ChildNodes().First();
		}
		public override IEnumerable<IInsertionPositionInfo> GetTriviaInsertionInfos(SyntaxTriviaList trivias) {
			var valuableTrivias = trivias.Where(tr => tr.IsKind(SyntaxKind.CommentTrivia) || IsDocComment(tr) || tr.IsDirective || tr.IsKind(SyntaxKind.EndOfLineTrivia)).ToList();
			for (int i = 0; i < valuableTrivias.Count; i++) {
				var trivia = valuableTrivias[i];
				var prevTrivia = i >= 1 ? valuableTrivias[i - 1] : default(SyntaxTrivia);
				var prevPrevTrivia = i >= 2 ? valuableTrivias[i - 2] : default(SyntaxTrivia);
				if (trivia.IsDirective)
					yield return CreateInsertionInfo(trivia.SpanStart, false, false);
				if (IsDocComment(trivia))
					yield return CreateInsertionInfo(trivia.GetStructure()?.FullSpan.Start ?? trivia.SpanStart, false, false);
				// A comment yields a position only when it starts a comment block.
				if (trivia.IsKind(SyntaxKind.CommentTrivia) && (!prevTrivia.IsKind(SyntaxKind.EndOfLineTrivia) || !prevPrevTrivia.IsKind(SyntaxKind.CommentTrivia)))
					yield return CreateInsertionInfo(trivia.SpanStart, false, true);
				if (trivia.IsKind(SyntaxKind.EndOfLineTrivia)) {
					if (prevTrivia.IsKind(SyntaxKind.EndOfLineTrivia) && prevPrevTrivia.IsKind(SyntaxKind.CommentTrivia))
						yield return CreateInsertionInfo(trivia.SpanStart, false, true);
					if (!prevTrivia.IsKind(SyntaxKind.EndOfLineTrivia) && !prevTrivia.IsKind(SyntaxKind.CommentTrivia))
						yield return CreateInsertionInfo(trivia.SpanStart, false, true);
				}
			}
		}
		public override bool IsDocComment(SyntaxTrivia trivia) => trivia.IsKind(SyntaxKind.DocumentationCommentTrivia);
		bool DeclarationIsUsed(LocalDeclarationStatementSyntax localDeclaration, SemanticModel semantic, IEnumerable<ILocalSymbol> usedSymbols) {
			if (localDeclaration == null || semantic == null || usedSymbols == null)
				return false;
			return localDeclaration.Declarators.SelectMany(d => d.Names).Any(name => {
				ISymbol symbol = semantic.GetDeclaredSymbol(name);
				return symbol != null && usedSymbols.Contains(symbol);
			});
		}
	}
}
