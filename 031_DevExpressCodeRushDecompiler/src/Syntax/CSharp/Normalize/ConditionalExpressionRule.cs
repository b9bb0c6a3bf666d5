/*
 * Rewrites `?:` expressions into shorter logical or coalescing forms and registers each result
 * with the ChangeManager. `c ? false : e` becomes the inverted condition `&& e`, `c ? true : e`
 * becomes `c || e`, and `x != null ? x : e` becomes `x ?? e`.
 */
namespace DevExpress.CodeRush.Decompiler.Syntax.CSharp.Normalize {
	using System.Threading;
	using Microsoft.CodeAnalysis;
	using Microsoft.CodeAnalysis.CSharp;
	using Microsoft.CodeAnalysis.CSharp.Syntax;
	using DevExpress.CodeAnalysis.CSharp;

	class ConditionalExpressionRule : CSharpNormalizeRule {
		protected override bool CollectChanges(SyntaxNode node, SyntaxNode root, CancellationToken cancelationToken) {
			var conditional = node as ConditionalExpressionSyntax;
			if(conditional == null)
				return false;
			var whenTrue = conditional.WhenTrue.GetParensNestedExpression();
			if(whenTrue.IsLiteralExpression()) {
				if(whenTrue.IsFalseLiteral()) {
					// `c ? false : e` is true only when c is false and e is true, hence the
					// inverted condition combined with `&& e`.
					ChangeManager.RegisterReplacement(conditional, SyntaxFactoryUtil.LogicalAndExpression(conditional.Condition.Invert(false), conditional.WhenFalse), true);
					return true;
				}
				if(whenTrue.IsTrueLiteral()){
					ChangeManager.RegisterReplacement(conditional, SyntaxFactoryUtil.LogicalOrExpression(conditional.Condition, conditional.WhenFalse), true);
					return true;
				}
			}
			// Only the form `x != null` is accepted; `null != x` does not match, and any other
			// right operand ends the rule with false.
			var condition = conditional.Condition.GetParensNestedExpression() as BinaryExpressionSyntax;
			if(condition != null && condition.Kind() == SyntaxKind.NotEqualsExpression) {
				if(!condition.Right.GetParensNestedExpression().IsNullLiteral())
					return false;
				var left = condition.Left.GetParensNestedExpression();
				// Uses structural equivalence, so `a.b != null ? a.b : d` becomes `a.b ?? d`.
				if(left.IsEquivalentTo(whenTrue)) {
					ChangeManager.RegisterReplacement(conditional, SyntaxFactory.BinaryExpression(SyntaxKind.CoalesceExpression, left, conditional.WhenFalse), true);
					return true;
				}
			}
			return false;
		}
		public override bool CanApply(SyntaxNode node, CancellationToken cancelationToken) {
			return (node is ConditionalExpressionSyntax);
		}
		public override bool CheckRecursive { get { return true; } }
	}
}
