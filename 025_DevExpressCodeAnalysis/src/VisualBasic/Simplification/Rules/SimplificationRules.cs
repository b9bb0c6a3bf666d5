using System.Collections.Generic;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace DevExpress.CodeAnalysis.VisualBasic.Simplification.Rules {
	/// <summary>A rewrite of Visual Basic expressions into simpler equal ones (as C#'s rules); an expression it doesn't apply to comes back as it is.</summary>
	public abstract class SimplificationRule {
		protected abstract ExpressionSyntax ApplyRule(ExpressionSyntax expression);
		public ExpressionSyntax Apply(ExpressionSyntax expression) => ApplyRule(expression) ?? expression;
		public ExpressionSyntax ApplyRecursively(ExpressionSyntax expression) => (ExpressionSyntax)new Rewriter(this).Visit(expression);
		class Rewriter : VisualBasicSyntaxRewriter {
			readonly SimplificationRule rule;
			public Rewriter(SimplificationRule rule) {
				this.rule = rule;
			}
			public override SyntaxNode Visit(SyntaxNode node) {
				SyntaxNode visited = base.Visit(node);
				var expression = visited as ExpressionSyntax;
				return expression == null ? visited : rule.Apply(expression);
			}
		}
	}
	public class SimplificationRuleCollection : List<SimplificationRule> {
		public ExpressionSyntax ApplyRecursively(ExpressionSyntax expression) {
			foreach (SimplificationRule rule in this)
				expression = rule.ApplyRecursively(expression);
			return expression;
		}
	}
	/// <summary>(x) as x where the parentheses hold a name, literal, call or member access.</summary>
	public class RemoveRedundantParensRule : SimplificationRule {
		protected override ExpressionSyntax ApplyRule(ExpressionSyntax expression) {
			var parenthesized = expression as ParenthesizedExpressionSyntax;
			if (parenthesized == null)
				return null;
			return SyntaxFactoryUtil.Parenthesize(parenthesized.Expression) == parenthesized.Expression ? parenthesized.Expression.WithTriviaFrom(parenthesized) : null;
		}
	}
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
