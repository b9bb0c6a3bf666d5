using System.Collections.Generic;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace DevExpress.CodeAnalysis.VisualBasic.Simplification.Rules {
	/// <summary>A comparison with True or False: of two constants, its value; of a constant and an expression, the expression or its negation.</summary>
	public class RelationExpressionRule : SimplificationRule {
		static bool? BoolValue(ExpressionSyntax expression) {
			expression = expression.GetParensNestedExpression();
			if (expression.IsKind(SyntaxKind.TrueLiteralExpression))
				return true;
			if (expression.IsKind(SyntaxKind.FalseLiteralExpression))
				return false;
			return null;
		}
		protected override ExpressionSyntax ApplyRule(ExpressionSyntax expression) {
			var relation = expression as BinaryExpressionSyntax;
			if (relation == null || !relation.IsKind(SyntaxKind.EqualsExpression) && !relation.IsKind(SyntaxKind.NotEqualsExpression))
				return null;
			bool isEquality = relation.IsKind(SyntaxKind.EqualsExpression);
			bool? left = BoolValue(relation.Left), right = BoolValue(relation.Right);
			if (left != null && right != null)
				return (left == right) == isEquality ? (ExpressionSyntax)SyntaxFactory.TrueLiteralExpression(SyntaxFactory.Token(SyntaxKind.TrueKeyword)) : SyntaxFactory.FalseLiteralExpression(SyntaxFactory.Token(SyntaxKind.FalseKeyword));
			bool? value = left ?? right;
			if (value == null)
				return null;
			ExpressionSyntax reference = left != null ? relation.Right : relation.Left;
			return value.Value == isEquality ? reference.GetParensNestedExpression() : reference.Invert(false);
		}
	}
}
