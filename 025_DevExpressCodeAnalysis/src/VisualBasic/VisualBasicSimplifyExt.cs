using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace DevExpress.CodeAnalysis.VisualBasic {
	public static class VisualBasicSimplifyExt {
		/// <summary>
		/// The expression without the parentheses it doesn't need: those around a name, literal,
		/// call or member access, and those of an expression that stands alone.
		/// </summary>
		public static ExpressionSyntax Simplify(this ExpressionSyntax expression) {
			var result = (ExpressionSyntax)new RedundantParenthesesRemover().Visit(expression);
			while (result is ParenthesizedExpressionSyntax parenthesized && !(expression.Parent is ExpressionSyntax))
				result = parenthesized.Expression.WithTriviaFrom(parenthesized);
			return result;
		}
		static bool IsPrimary(ExpressionSyntax expression) {
			return expression is IdentifierNameSyntax || expression is LiteralExpressionSyntax || expression is ParenthesizedExpressionSyntax
				|| expression is MemberAccessExpressionSyntax || expression is InvocationExpressionSyntax || expression is MeExpressionSyntax
				|| expression is GenericNameSyntax || expression is ObjectCreationExpressionSyntax || expression is PredefinedTypeSyntax;
		}
		class RedundantParenthesesRemover : VisualBasicSyntaxRewriter {
			public override SyntaxNode VisitParenthesizedExpression(ParenthesizedExpressionSyntax node) {
				var visited = (ParenthesizedExpressionSyntax)base.VisitParenthesizedExpression(node);
				ExpressionSyntax inner = visited.Expression;
				if (IsPrimary(inner) || node.Parent is ParenthesizedExpressionSyntax || node.Parent is EqualsValueSyntax)
					return inner.WithTriviaFrom(visited);
				return visited;
			}
		}
	}
}
