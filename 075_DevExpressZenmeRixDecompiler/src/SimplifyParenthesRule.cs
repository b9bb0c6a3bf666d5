/*
 * Removes redundant parentheses in logical expressions. Apply first tries to unwrap a
 * parenthesized node itself. Otherwise, for an && or || node, it drops the parentheses around an
 * operand that uses the same operator, since (a && b) && c equals a && b && c. It returns true
 * whenever it changed the tree.
 */
using System;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.ZenmeRix.Decompiler {
    class SimplifyParenthesRule : SimplifyExpressionRuleBase {

        public SimplifyParenthesRule(LogicalExpressionSimplifier simplifier) :
            base(simplifier) {
        }

        bool SimplifyParens(ParenthesizedExpression parens) {
            // Fake nodes are never unwrapped.
            if(parens == null || parens.IsFakeNode)
                return false;
            if(parens.Parent is ParenthesizedExpression) {
                // Nested parentheses collapse one level: ((x)) becomes (x).
                return Simplifier.Replace(parens.Parent as Expression, parens, (parens.Expression as Expression));
            }
            // A literal never needs parentheses, so (true) becomes true.
            if(parens.Expression is PrimitiveExpression) {
                return Simplifier.Replace(parens.Parent as Expression, parens, (parens.Expression as Expression));
            }
            BinaryOperatorExpression binOp = parens.Expression as BinaryOperatorExpression;
            // Parentheses directly under a logical negation are kept, since !(a && b) differs from
            // !a && b.
            if(binOp == null || parens.Parent == null || parens.Parent is LogicalInversion)
                return false;
            BinaryOperatorType innerBinOpType = GetBinaryOperatorType(binOp);
            BinaryOperatorType parentBinOpType = GetBinaryOperatorType(parens.Parent as Expression);
            // && binds tighter than ||, so (a && b) || c equals a && b || c; every other operator
            // combination is left unchanged.
            if(innerBinOpType == BinaryOperatorType.BooleanAnd &&
                parentBinOpType == BinaryOperatorType.BooleanOr) {
                return Simplifier.Replace(parens.Parent as Expression, parens, binOp);
            }
            return false;
        }

        public override bool Apply(Expression expression) {
            if(SimplifyParens(expression as ParenthesizedExpression)) {
                return true;
            }
            BinaryOperatorExpression binOp = expression as BinaryOperatorExpression;
            if(binOp == null) {
                return false;
            }
            Expression leftSide = binOp.LeftSide, rightSide = binOp.RightSide;
            if(leftSide == null || rightSide == null) {
                return false;
            }
            BinaryOperatorType op = GetBinaryOperatorType(binOp);
            if(!CanSimplify(op)) {
                return false;
            }
            bool wrapped;
            bool res = false;
            BinaryOperatorType left = GetBinaryOperatorType(leftSide, out wrapped);
            // A wrapped side is treated as a ParenthesizedExpression, which the cast relies on;
            // both sides are checked, so a single call can unwrap both of them.
            if(wrapped && CanSimplify(left) && left == op) {
                res = true;
                binOp.LeftSide = ((ParenthesizedExpression)leftSide).Expression;
            }
            BinaryOperatorType right = GetBinaryOperatorType(rightSide, out wrapped);
            if(wrapped && CanSimplify(right) && right == op) {
                res = true;
                binOp.RightSide = ((ParenthesizedExpression)rightSide).Expression;
            }
            return res;
        }
    }
}
