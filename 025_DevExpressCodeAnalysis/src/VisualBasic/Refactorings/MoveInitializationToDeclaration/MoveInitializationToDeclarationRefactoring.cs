using System;
using System.Linq;
using System.Threading;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace DevExpress.CodeAnalysis.VisualBasic.Refactorings.MoveInitializationToDeclaration {
	/// <summary>
	/// Joins a local's declaration (one variable, no initializer) with the assignment statement of
	/// its block that first gives it a value: "Dim x As T ... x = value" becomes "Dim x As T = value"
	/// where the assignment stood.
	/// </summary>
	public static class MoveInitializationToDeclarationRefactoring {
		static LocalDeclarationStatementSyntax Declaration(ModifiedIdentifierSyntax name) {
			var declarator = name?.Parent as VariableDeclaratorSyntax;
			var declaration = declarator?.Parent as LocalDeclarationStatementSyntax;
			if (declaration == null || declaration.Declarators.Count != 1 || declarator.Names.Count != 1 || declarator.Initializer != null || declarator.AsClause is AsNewClauseSyntax)
				return null;
			return declaration;
		}
		static AssignmentStatementSyntax Assignment(IdentifierNameSyntax reference) {
			var assignment = reference.Parent as AssignmentStatementSyntax;
			return assignment != null && assignment.IsKind(SyntaxKind.SimpleAssignmentStatement) && assignment.Left == reference ? assignment : null;
		}
		public static bool CanBeApplied(Tuple<ModifiedIdentifierSyntax, IdentifierNameSyntax> pair, SemanticModel model, CancellationToken cancellationToken) {
			LocalDeclarationStatementSyntax declaration = Declaration(pair.Item1);
			AssignmentStatementSyntax assignment = Assignment(pair.Item2);
			if (declaration == null || assignment == null || assignment.Parent != declaration.Parent || assignment.SpanStart < declaration.Span.End)
				return false;
			string name = pair.Item1.Identifier.ValueText;
			return !assignment.Right.DescendantNodesAndSelf().OfType<IdentifierNameSyntax>().Any(n => string.Equals(n.Identifier.ValueText, name, StringComparison.OrdinalIgnoreCase));
		}
		public static void Apply(DevExpress.CodeAnalysis.DocumentChangeManager changeManager, Tuple<ModifiedIdentifierSyntax, IdentifierNameSyntax> pair) {
			LocalDeclarationStatementSyntax declaration = Declaration(pair.Item1);
			AssignmentStatementSyntax assignment = Assignment(pair.Item2);
			VariableDeclaratorSyntax declarator = declaration.Declarators[0].WithInitializer(SyntaxFactory.EqualsValue(assignment.Right.WithoutTrivia()));
			StatementSyntax joined = declaration.WithDeclarators(SyntaxFactory.SingletonSeparatedList(declarator)).WithTriviaFrom(assignment);
			var statements = SyntaxFactory.List(VisualBasicSyntaxExt.GetStatements(declaration.Parent).Where(s => s != declaration).Select(s => s == assignment ? joined : s));
			changeManager.RegisterReplacement(declaration.Parent, VisualBasicSyntaxExt.WithStatements(declaration.Parent, statements));
		}
	}
}
