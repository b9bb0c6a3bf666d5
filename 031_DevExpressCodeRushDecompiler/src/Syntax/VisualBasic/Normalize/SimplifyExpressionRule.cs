/*
 * Rewrites parenthesized, unary and binary expressions into a simpler form. CollectChanges runs
 * two simplification rules recursively and then MacClaskiSimplifier. It registers a replacement
 * only when the result is a real change. The rule collection is built lazily on first use and
 * reused by that instance afterwards.
 */
using System.Threading;
using DevExpress.CodeAnalysis.VisualBasic;
using DevExpress.CodeAnalysis.VisualBasic.Simplification;
using DevExpress.CodeAnalysis.VisualBasic.Simplification.Rules;
using DevExpress.CodeRush.Decompiler.VisualBasic;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace DevExpress.CodeRush.Decompiler.Syntax.VisualBasic.Normalize {
    class SimplifyExpressionRule : VisualBasicNormalizeRule {
        SimplificationRuleCollection rules;
        SimplificationRuleCollection GetRules() {
            var result = new SimplificationRuleCollection();
            result.Add(new RemoveRedundantParensRule());
            result.Add(new RelationExpressionRule());
            return result;
        }
        SimplificationRuleCollection Rules {
            // Builds the collection on first access only, so each instance creates its two rules
            // once.
            get { return rules ?? (rules = GetRules()); }
        }
        /// <summary>
        /// Takes a separate path through the Simplify extension and does not use Rules or the
        /// replacement bookkeeping; the cast throws for a node that is not an expression.
        /// </summary>
        public SyntaxNode Apply(SyntaxNode node) {
            return ((ExpressionSyntax)node).Simplify();
        }
        protected override bool CollectChanges(SyntaxNode node, SyntaxNode root, CancellationToken cancelationToken) {
            // The cast is only valid because CanApply admits just expression kinds.
            ExpressionSyntax newNode = Rules.ApplyRecursively((ExpressionSyntax)node);
            newNode = new MacClaskiSimplifier().Simplify(newNode);
            // Reference equality means nothing was rewritten, so no change is registered.
            if(newNode == node)
                return false;
            var newNodeAsParExpr = newNode as ParenthesizedExpressionSyntax;
            // A result that merely wraps the original expression in parentheses, such as a+b
            // becoming (a+b), is rejected so the rule cannot keep adding parentheses.
            if(newNodeAsParExpr != null && newNodeAsParExpr.Expression.IsEquivalentTo(node))
                return false;
            ChangeManager.RegisterReplacement(node, newNode, true);
            return true;
        }
        bool IsCorrectExpression(SyntaxNode node) {
            return node is ParenthesizedExpressionSyntax || node is BinaryExpressionSyntax || node is UnaryExpressionSyntax;
        }
        public override bool CanApply(SyntaxNode node, CancellationToken cancelationToken) {
            return IsCorrectExpression(node);
        }
    }
}
