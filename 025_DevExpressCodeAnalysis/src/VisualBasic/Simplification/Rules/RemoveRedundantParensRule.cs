using System.Collections.Generic;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace DevExpress.CodeAnalysis.VisualBasic.Simplification.Rules {
	/// <summary>(x) as x where the parentheses hold a name, literal, call or member access.</summary>
	public class RemoveRedundantParensRule : SimplificationRule {
		protected override ExpressionSyntax ApplyRule(ExpressionSyntax expression) {
			var parenthesized = expression as ParenthesizedExpressionSyntax;
			if (parenthesized == null)
				return null;
			return SyntaxFactoryUtil.Parenthesize(parenthesized.Expression) == parenthesized.Expression ? parenthesized.Expression.WithTriviaFrom(parenthesized) : null;
		}
	}
}
