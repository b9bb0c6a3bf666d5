/*
 * Rewrites a Visual Basic If(condition, whenTrue, whenFalse) into a shorter form when whenTrue is
 * the literal True or False, or when the condition is "x IsNot Nothing" and whenTrue is x.
 * CollectChanges registers at most one replacement with ChangeManager and returns true only when
 * it did; CanApply admits ternary nodes only.
 */
using System.Threading;
using Microsoft.CodeAnalysis;
using DevExpress.CodeAnalysis.VisualBasic;

namespace DevExpress.CodeRush.Decompiler.Syntax.VisualBasic.Normalize {
	class ConditionalExpressionRule : VisualBasicNormalizeRule {
		protected override bool CollectChanges(SyntaxNode node, SyntaxNode root, CancellationToken cancelationToken) {
			var ternaryNode = node as Microsoft.CodeAnalysis.VisualBasic.Syntax.TernaryConditionalExpressionSyntax;
			if(ternaryNode == null)
				return false;
			// Parentheses around the branch are looked through, so If(c, (False), y) is handled
			// like If(c, False, y).
			Microsoft.CodeAnalysis.VisualBasic.Syntax.ExpressionSyntax whenTrue = ternaryNode.WhenTrue.GetParensNestedExpression();
			// A literal other than True or False, such as Nothing, falls through to the IsNot
			// check below.
			if(whenTrue.IsLiteralExpression()) {
				if(whenTrue.IsFalseLiteral()) {
					var invertedCondition = ternaryNode.Condition.Invert(false);
					// If(c, False, y) yields False when c holds and y otherwise, so it becomes the
					// inverted condition AndAlso y.
					ChangeManager.RegisterReplacement(ternaryNode, DevExpress.CodeAnalysis.VisualBasic.SyntaxFactoryUtil.AndAlsoExpression(invertedCondition, ternaryNode.WhenFalse));
					return true;
				}
				else if(whenTrue.IsTrueLiteral()) {
					// If(c, True, y) becomes c OrElse y.
					ChangeManager.RegisterReplacement(ternaryNode,
						DevExpress.CodeAnalysis.VisualBasic.SyntaxFactoryUtil.OrElseExpression(ternaryNode.Condition, ternaryNode.WhenFalse));
					return true;
				}
			}
			Microsoft.CodeAnalysis.VisualBasic.Syntax.BinaryExpressionSyntax condition = ternaryNode.Condition.GetParensNestedExpression() as Microsoft.CodeAnalysis.VisualBasic.Syntax.BinaryExpressionSyntax;
			if((condition != null) && (condition.Kind() == Microsoft.CodeAnalysis.VisualBasic.SyntaxKind.IsNotExpression)) {
				// Any right operand other than Nothing ends the rule with no change.
				if(!condition.Right.GetParensNestedExpression().IsNothingLiteral())
					return false;
				Microsoft.CodeAnalysis.VisualBasic.Syntax.ExpressionSyntax left = condition.Left.GetParensNestedExpression();
				// Syntax equivalence is required: If(x IsNot Nothing, x, y) becomes If(x, y),
				// built from the unparenthesized left operand.
				if(left.IsEquivalentTo(whenTrue)) {
					ChangeManager.RegisterReplacement(ternaryNode, Microsoft.CodeAnalysis.VisualBasic.SyntaxFactory.BinaryConditionalExpression(left, ternaryNode.WhenFalse));
					return true;
				}
			}
			return false;
		}
		public override bool CanApply(SyntaxNode node, CancellationToken cancelationToken) {
			return node is Microsoft.CodeAnalysis.VisualBasic.Syntax.TernaryConditionalExpressionSyntax;
		}
		public override bool CheckRecursive { get { return true; } }
	}
}
