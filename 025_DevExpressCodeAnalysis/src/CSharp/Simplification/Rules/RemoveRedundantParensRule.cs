using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace DevExpress.CodeAnalysis.CSharp.Simplification.Rules {
	/// <summary>
	/// (x) as x where the parentheses hold a name, literal, call, member access or more parentheses;
	/// where they hold a whole condition, value, argument or initializer; or where they hold an
	/// operation that binds tighter than the one around it ((a * b) + c).
	/// </summary>
	public class RemoveRedundantParensRule : SimplificationRule {
		static int Precedence(SyntaxKind kind) {
			switch (kind) {
				case SyntaxKind.MultiplyExpression: case SyntaxKind.DivideExpression: case SyntaxKind.ModuloExpression: return 12;
				case SyntaxKind.AddExpression: case SyntaxKind.SubtractExpression: return 11;
				case SyntaxKind.LeftShiftExpression: case SyntaxKind.RightShiftExpression: return 10;
				case SyntaxKind.LessThanExpression: case SyntaxKind.LessThanOrEqualExpression: case SyntaxKind.GreaterThanExpression:
				case SyntaxKind.GreaterThanOrEqualExpression: case SyntaxKind.IsExpression: case SyntaxKind.AsExpression: return 9;
				case SyntaxKind.EqualsExpression: case SyntaxKind.NotEqualsExpression: return 8;
				case SyntaxKind.BitwiseAndExpression: return 7;
				case SyntaxKind.ExclusiveOrExpression: return 6;
				case SyntaxKind.BitwiseOrExpression: return 5;
				case SyntaxKind.LogicalAndExpression: return 4;
				case SyntaxKind.LogicalOrExpression: return 3;
				case SyntaxKind.CoalesceExpression: return 2;
			}
			return 0;
		}
		static bool StandsAlone(ExpressionSyntax expression) {
			SyntaxNode parent = expression.Parent;
			return parent is IfStatementSyntax || parent is WhileStatementSyntax || parent is DoStatementSyntax || parent is ReturnStatementSyntax
				|| parent is ArgumentSyntax || parent is EqualsValueClauseSyntax || parent is ExpressionStatementSyntax
				|| parent is AssignmentExpressionSyntax assignment && assignment.Right == expression;
		}
		protected override ExpressionSyntax ApplyToRoot(ExpressionSyntax original, ExpressionSyntax rewritten) {
			if (rewritten is ParenthesizedExpressionSyntax parenthesized && StandsAlone(original))
				return parenthesized.Expression.WithTriviaFrom(parenthesized);
			return rewritten;
		}
		protected override ExpressionSyntax ApplyRule(ExpressionSyntax expression) {
			var parenthesized = expression as ParenthesizedExpressionSyntax;
			if (parenthesized == null)
				return null;
			ExpressionSyntax inner = parenthesized.Expression;
			if (CSharpSyntaxExt.Parenthesize(inner) == inner || StandsAlone(parenthesized))
				return inner.WithTriviaFrom(parenthesized);
			int innerPrecedence = Precedence(inner.Kind());
			if (innerPrecedence > 0 && parenthesized.Parent is BinaryExpressionSyntax outer && innerPrecedence > Precedence(outer.Kind()))
				return inner.WithTriviaFrom(parenthesized);
			return null;
		}
	}
}
