using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace DevExpress.CodeAnalysis.CSharp.Simplification.Rules {
	/// <summary>(x) as x where the parentheses hold a name, literal, call, member access or more parentheses.</summary>
	public class RemoveRedundantParensRule : SimplificationRule {
		protected override ExpressionSyntax ApplyRule(ExpressionSyntax expression) {
			var parenthesized = expression as ParenthesizedExpressionSyntax;
			if (parenthesized == null)
				return null;
			ExpressionSyntax inner = parenthesized.Expression;
			return CSharpSyntaxExt.Parenthesize(inner) == inner ? inner.WithTriviaFrom(parenthesized) : null;
		}
	}
}
