using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace DevExpress.CodeAnalysis.VisualBasic.Refactorings {
	/// <summary>
	/// Moves a local's declaration (one variable, no initializer) down to the statement that first
	/// uses it, in the declaration's own block (Visual Basic's form of C#'s refactoring).
	/// </summary>
	public static class MoveDeclarationNearReferenceRefactoring {
		static StatementSyntax Target(LocalDeclarationStatementSyntax declaration, IEnumerable<SyntaxNode> references, out SyntaxList<StatementSyntax> statements) {
			statements = VisualBasicSyntaxExt.GetStatements(declaration.Parent);
			SyntaxNode first = references.Where(r => r.SpanStart >= declaration.Span.End).OrderBy(r => r.SpanStart).FirstOrDefault();
			if (first == null || references.Any(r => r.SpanStart < declaration.SpanStart))
				return null;
			return statements.FirstOrDefault(s => s.Span.Contains(first.Span));
		}
		public static bool CanMoveDeclarationNearReference(LocalDeclarationStatementSyntax declaration, ModifiedIdentifierSyntax identifier, IEnumerable<SyntaxNode> references, SemanticModel model, bool intoNestedBlocks) {
			if (declaration == null || declaration.Declarators.Count != 1 || declaration.Declarators[0].Names.Count != 1 || declaration.Declarators[0].Initializer != null)
				return false;
			SyntaxList<StatementSyntax> statements;
			StatementSyntax target = Target(declaration, references, out statements);
			return target != null && statements.IndexOf(target) > statements.IndexOf(declaration) + 1;
		}
		public static void MoveDeclarationNearReference(DevExpress.CodeAnalysis.DocumentChangeManager changeManager, LocalDeclarationStatementSyntax declaration, ModifiedIdentifierSyntax identifier, IEnumerable<SyntaxNode> references, SemanticModel model, bool intoNestedBlocks) {
			SyntaxList<StatementSyntax> statements;
			StatementSyntax target = Target(declaration, references, out statements);
			var moved = declaration.WithoutTrivia().WithTrailingTrivia(SyntaxFactory.ElasticCarriageReturnLineFeed);
			var result = new List<StatementSyntax>();
			foreach (StatementSyntax statement in statements) {
				if (statement == target)
					result.Add(moved);
				if (statement != declaration)
					result.Add(statement);
			}
			changeManager.RegisterReplacement(declaration.Parent, VisualBasicSyntaxExt.WithStatements(declaration.Parent, SyntaxFactory.List(result)));
		}
	}
}
