using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace DevExpress.CodeAnalysis.CSharp.Refactorings {
	/// <summary>
	/// Moves a local's declaration (one variable, no initializer or a constant one) down to the
	/// statement that first uses it: in the innermost block that holds every use (with
	/// intoNestedBlocks, else in the declaration's own block), before the statement of that block
	/// that holds the first use.
	/// </summary>
	public static class MoveDeclarationNearReferenceRefactoring {
		static BlockSyntax TargetBlock(LocalDeclarationStatementSyntax declaration, List<SyntaxNode> references, bool intoNestedBlocks) {
			var home = declaration.Parent as BlockSyntax;
			if (home == null)
				return null;
			if (!intoNestedBlocks)
				return home;
			BlockSyntax target = references[0].Ancestors().OfType<BlockSyntax>().FirstOrDefault();
			while (target != null && !references.All(r => r.Ancestors().Contains(target)))
				target = target.Ancestors().OfType<BlockSyntax>().FirstOrDefault();
			// A block that a loop runs again would give the variable a fresh value each pass.
			if (target != null && target != home && target.Ancestors().TakeWhile(a => a != home).Any(a => a is WhileStatementSyntax || a is DoStatementSyntax || a is ForStatementSyntax || a is ForEachStatementSyntax))
				return home;
			return target;
		}
		static StatementSyntax TargetStatement(BlockSyntax block, SyntaxNode firstReference) {
			return block.Statements.FirstOrDefault(s => s.Span.Contains(firstReference.Span));
		}
		public static bool CanMoveDeclarationNearReference(LocalDeclarationStatementSyntax declaration, VariableDeclaratorSyntax declarator, IEnumerable<SyntaxNode> references, SemanticModel model, bool intoNestedBlocks) {
			if (declaration == null || declarator == null || declaration.Declaration.Variables.Count != 1 || declaration.IsConst)
				return false;
			if (declarator.Initializer != null && !(declarator.Initializer.Value is LiteralExpressionSyntax))
				return false;
			var list = references.Where(r => r.SpanStart >= declaration.Span.End || r.Span.End <= declaration.SpanStart).OrderBy(r => r.SpanStart).ToList();
			if (list.Count == 0 || list[0].SpanStart < declaration.SpanStart)
				return false;
			BlockSyntax block = TargetBlock(declaration, list, intoNestedBlocks);
			if (block == null)
				return false;
			StatementSyntax target = TargetStatement(block, list[0]);
			if (target == null || target == declaration)
				return false;
			// Already just before its first use.
			return !(block == declaration.Parent && block.Statements.IndexOf(target) == block.Statements.IndexOf(declaration) + 1);
		}
		public static void MoveDeclarationNearReference(DevExpress.CodeAnalysis.DocumentChangeManager changeManager, LocalDeclarationStatementSyntax declaration, VariableDeclaratorSyntax declarator, IEnumerable<SyntaxNode> references, SemanticModel model, bool intoNestedBlocks) {
			var list = references.Where(r => r.SpanStart >= declaration.Span.End).OrderBy(r => r.SpanStart).ToList();
			BlockSyntax block = TargetBlock(declaration, list, intoNestedBlocks);
			StatementSyntax target = TargetStatement(block, list[0]);
			var moved = declaration.WithoutTrivia().WithAdditionalAnnotations(Microsoft.CodeAnalysis.Formatting.Formatter.Annotation);
			var statements = new List<StatementSyntax>();
			foreach (StatementSyntax statement in block.Statements) {
				if (statement == target)
					statements.Add(moved);
				if (statement != declaration)
					statements.Add(statement);
			}
			if (block != declaration.Parent)
				changeManager.RegisterDeletion(declaration, false);
			changeManager.RegisterReplacement(block, block.WithStatements(SyntaxFactory.List(statements)));
		}
	}
}
