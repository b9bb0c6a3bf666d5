using System;
using System.Linq;
using System.Threading;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace DevExpress.CodeAnalysis.CSharp.Refactorings.MoveInitializationToDeclaration {
	/// <summary>
	/// Joins a local's declaration (one variable, no initializer) with the assignment that first
	/// gives it a value: "int x; ... x = value;" becomes "int x = value;" where the assignment
	/// stood, when the assignment is a statement of the declaration's block; a for loop's
	/// initializer "for (x = 0; ...)" becomes "for (int x = 0; ...)" when the loop holds every use.
	/// </summary>
	public static class MoveInitializationToDeclarationRefactoring {
		static LocalDeclarationStatementSyntax Declaration(VariableDeclaratorSyntax declarator) {
			var declaration = declarator?.Parent?.Parent as LocalDeclarationStatementSyntax;
			if (declaration == null || declaration.IsConst || declaration.Declaration.Variables.Count != 1 || declarator.Initializer != null)
				return null;
			return declaration.Parent is BlockSyntax ? declaration : null;
		}
		static AssignmentExpressionSyntax Assignment(IdentifierNameSyntax reference) {
			var assignment = reference.Parent as AssignmentExpressionSyntax;
			return assignment != null && assignment.IsKind(SyntaxKind.SimpleAssignmentExpression) && assignment.Left == reference ? assignment : null;
		}
		public static bool CanBeApplied(Tuple<VariableDeclaratorSyntax, IdentifierNameSyntax> pair, SemanticModel model, CancellationToken cancellationToken) {
			LocalDeclarationStatementSyntax declaration = Declaration(pair.Item1);
			AssignmentExpressionSyntax assignment = Assignment(pair.Item2);
			if (declaration == null || assignment == null || pair.Item2.SpanStart < declaration.Span.End)
				return false;
			if (assignment.Right.DescendantNodesAndSelf().OfType<IdentifierNameSyntax>().Any(n => n.Identifier.ValueText == pair.Item1.Identifier.ValueText))
				return false;
			if (assignment.Parent is ExpressionStatementSyntax statement)
				return statement.Parent == declaration.Parent;
			var forStatement = assignment.Parent as ForStatementSyntax;
			if (forStatement == null || forStatement.Declaration != null || forStatement.Initializers.Count != 1 || forStatement.Parent != declaration.Parent)
				return false;
			string name = pair.Item1.Identifier.ValueText;
			// Every use of the variable in the block must be in the loop, whose scope it gets.
			return declaration.Parent.DescendantNodes().OfType<IdentifierNameSyntax>()
				.Where(n => n.Identifier.ValueText == name)
				.All(n => forStatement.Span.Contains(n.Span));
		}
		public static void Apply(DevExpress.CodeAnalysis.DocumentChangeManager changeManager, Tuple<VariableDeclaratorSyntax, IdentifierNameSyntax> pair) {
			LocalDeclarationStatementSyntax declaration = Declaration(pair.Item1);
			AssignmentExpressionSyntax assignment = Assignment(pair.Item2);
			VariableDeclarationSyntax initialized = declaration.Declaration.WithVariables(SyntaxFactory.SingletonSeparatedList(
				pair.Item1.WithInitializer(SyntaxFactory.EqualsValueClause(assignment.Right.WithoutTrivia()))));
			var block = (BlockSyntax)declaration.Parent;
			StatementSyntax target, joined;
			if (assignment.Parent is ExpressionStatementSyntax statement) {
				target = statement;
				joined = declaration.WithDeclaration(initialized).WithTriviaFrom(statement);
			} else {
				var forStatement = (ForStatementSyntax)assignment.Parent;
				target = forStatement;
				joined = forStatement.WithInitializers(default(SeparatedSyntaxList<ExpressionSyntax>)).WithDeclaration(initialized.WithoutTrivia());
			}
			var statements = SyntaxFactory.List(block.Statements.Where(s => s != declaration).Select(s => s == target ? joined : s));
			changeManager.RegisterReplacement(block, block.WithStatements(statements));
		}
	}
}
