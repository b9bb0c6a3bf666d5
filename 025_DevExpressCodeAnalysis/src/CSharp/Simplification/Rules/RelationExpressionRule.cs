using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace DevExpress.CodeAnalysis.CSharp.Simplification.Rules {
	/// <summary>
	/// A comparison with true or false: of two constants, its value; of a constant and an
	/// expression, the expression (x == true: x) or its negation (x == false, x != true: !x).
	/// </summary>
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
				return SyntaxFactory.LiteralExpression((left == right) == isEquality ? SyntaxKind.TrueLiteralExpression : SyntaxKind.FalseLiteralExpression);
			bool? value = left ?? right;
			if (value == null)
				return null;
			ExpressionSyntax reference = left != null ? relation.Right : relation.Left;
			return value.Value == isEquality ? reference.GetParensNestedExpression() : reference.Invert(false);
		}
	}
}
