/*
 * Rewrites a boolean && that has a parenthesized || operand into an equivalent || of && pairs,
 * distributing conjunction over disjunction. Apply accepts only an && node that has a parent.
 * CanSimplify then requires at least one side to be a wrapped ||. Multiplicate builds the expanded
 * tree from cloned terms, and the simplifier's Replace swaps it in for the original node.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.ZenmeRix.Decompiler {
    class CNFtoDNFRule : SimplifyExpressionRuleBase {

        public CNFtoDNFRule(LogicalExpressionSimplifier simplifier) : base(simplifier) { }

        /// <summary>
        /// Returns true only when at least one operand is an || wrapped in parentheses; an
        /// unwrapped || operand on its own does not qualify.
        /// </summary>
        bool CanSimplify(Expression left, Expression right) {
            if(left == null || right == null)
                return false;
            bool wrapped1, wrapped2;
            BinaryOperatorType leftType = GetBinaryOperatorType(left, out wrapped1);
            BinaryOperatorType rightType = GetBinaryOperatorType(right, out wrapped2);
            return (wrapped1 && leftType == BinaryOperatorType.BooleanOr) ||
                (wrapped2 && rightType == BinaryOperatorType.BooleanOr);
        }

        Expression Multiplicate(Expression left, Expression right) {
            if(left == null || right == null)
                return null;
            List<Expression> leftExprs = new List<Expression>();
            // Only an || side is split into terms; any other side stays a single term.
            bool wrapped;
            // An || side is flattened by CollectExpressions, so a || b || c yields three terms
            // here.
            if(GetBinaryOperatorType(left, out wrapped) == BinaryOperatorType.BooleanOr)
                CollectExpressions(left, leftExprs);
            else
                leftExprs.Add(left);
            List<Expression> rightExprs = new List<Expression>();
            if(GetBinaryOperatorType(right, out wrapped) == BinaryOperatorType.BooleanOr)
                CollectExpressions(right, rightExprs);
            else
                rightExprs.Add(right);
            if(leftExprs.Count == 0 || rightExprs.Count == 0)
                return null;
            // Example: (a || b) && c gives leftExprs [a, b] and rightExprs [c]; pair (0,0) seeds
            // result with a && c, then the loop appends || (b && c), giving (a && c) || (b && c),
            // built left-nested.
            left = leftExprs[0];
            right = rightExprs[0];
            // Terms are cloned so the new tree shares no nodes with the original expression that
            // Apply replaces.
            Expression result = (left != null && right != null) ?
                OptimizeHelper.CreateLogicalOperation(Clone(left), LogicalOperator.And, Clone(right)) : null;
            for(int i = 0; i < leftExprs.Count; i++) {
                for(int j = 0; j < rightExprs.Count; j++) {
                    // The (0,0) pair is already in result as the seed.
                    if(i == 0 && j == 0)
                        continue;
                    left = leftExprs[i];
                    right = rightExprs[j];
                    if(result == null || left == null || right == null) {
                        throw new Exception("Can't multiplicate with null argument");
                    }
                    result = OptimizeHelper.CreateLogicalOperation(result, LogicalOperator.Or,
                        OptimizeHelper.CreateLogicalOperation(Clone(left), LogicalOperator.And, Clone(right)));
                }
            }
            return result;
        }

        public override bool Apply(Expression expression) {
            BinaryOperatorExpression binOp = expression as BinaryOperatorExpression;
            if(binOp == null || binOp.Parent == null) {
                return false;
            }
            if(GetBinaryOperatorType(binOp) != BinaryOperatorType.BooleanAnd) {
                return false;
            }
            Expression leftSide = binOp.LeftSide, rightSide = binOp.RightSide;
            if(!CanSimplify(leftSide, rightSide)) {
                return false;
            }
            Expression simplified = Multiplicate(leftSide, rightSide);
            if(simplified == null) {
                return false;
            }
            // The rule reports success only if Replace succeeds in swapping the node inside its
            // parent.
            return Simplifier.Replace(binOp.Parent as Expression, binOp, simplified);
        }
    }
}
