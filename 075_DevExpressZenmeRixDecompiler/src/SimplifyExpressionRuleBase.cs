/*
 * Shared base for logical simplification rules. It keeps the LogicalExpressionSimplifier and
 * forwards equality, reversal, operator inspection, cloning and replacement to it, so derived
 * rules mainly implement Apply. It also provides helpers that flatten chains of && or || into term
 * lists, remove an operand by promoting its sibling, and search term lists for equal or reversed
 * matches.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.ZenmeRix.Decompiler {
    abstract class SimplifyExpressionRuleBase : ISimplifyExpressionRule {
        /// <summary>
        /// Enabled reads this flag; it starts true, and only derived classes can change it.
        /// </summary>
        protected bool _Enabled = true;
        LogicalExpressionSimplifier _Simplifier;

        public SimplifyExpressionRuleBase(LogicalExpressionSimplifier simplifier) {
            this._Simplifier = simplifier;
        }

        public bool Enabled { get { return _Enabled; } }
        public LogicalExpressionSimplifier Simplifier { get { return _Simplifier; } }

        public abstract bool Apply(Expression expression);

        protected bool IsEqual(Expression src, Expression dest) {
            return Simplifier.IsEqual(src, dest);
        }

        protected bool IsReversedTo(Expression src, Expression dest) {
            return Simplifier.IsReversedTo(src, dest);
        }

        protected void PrepareBinaryOperator(Expression expression, out BinaryOperatorType opType,
            out Expression left, out Expression right, out bool wrappedInParentheses) {
            Simplifier.PrepareBinaryOperator(expression, out opType,out left,out right, out wrappedInParentheses);
        }

        protected bool IsCircuitExpression(Expression expression) {
            BinaryOperatorType type = GetBinaryOperatorType(expression);
            return type == BinaryOperatorType.BooleanAnd || type == BinaryOperatorType.BooleanOr;
        }

        /// <summary>
        /// Flattens a chain of one operator: for a &amp;&amp; b &amp;&amp; (c || d), the top
        /// &amp;&amp; fixes the operator and the || child, whose operator differs, is added whole,
        /// giving [a, b, c || d]. With the default None, the first &amp;&amp; or || found sets the
        /// operator. Any non-logical expression becomes a single term, and null input adds nothing.
        /// </summary>
        protected void CollectExpressions(Expression expression, List<Expression> result,
            BinaryOperatorType opTypeToPropcess = BinaryOperatorType.None) {
            if(expression == null || result == null) {
                return;
            }
            Expression left, right;
            BinaryOperatorType opType;
            bool wrapedInPatenteres;
            PrepareBinaryOperator(expression, out opType, out left, out right, out wrapedInPatenteres);
            if((opTypeToPropcess != BinaryOperatorType.None && opType != opTypeToPropcess) ||
                (opType != BinaryOperatorType.BooleanAnd && 
                opType != BinaryOperatorType.BooleanOr)) {
                result.Add(expression);
                return;
            }
            // The current opType is passed down so nested operands must match it to be split
            // further.
            CollectExpressions(left, result, opType);
            CollectExpressions(right, result, opType);
        }

        protected bool CanSimplify(BinaryOperatorType opType) {
            return (opType == BinaryOperatorType.BooleanAnd ||
                opType == BinaryOperatorType.BooleanOr);
        }

        protected BinaryOperatorType GetBinaryOperatorType(Expression expression) {
            return Simplifier.GetBinaryOperatorType(expression);
        }

        protected BinaryOperatorType GetBinaryOperatorType(Expression expression, out bool wrappedInParentheses) {
            return Simplifier.GetBinaryOperatorType(expression, out wrappedInParentheses);
        }

        protected Expression Clone(Expression expression) {
            return Simplifier.Clone(expression, false);
        }

        /// <summary>
        /// Removes an expression from its parent binary node by replacing that parent with the
        /// other operand; for x &amp;&amp; y given y, the parent becomes x. Returns false when the
        /// parent is not binary, the parent has no parent of its own, or the sibling is missing or
        /// the same node.
        /// </summary>
        protected bool ExcludeExpression(Expression expession) {
            BinaryOperatorExpression parend = expession != null ? expession.Parent as BinaryOperatorExpression : null;
            if(parend == null || parend.Parent == null) {
                return false;
            }
            BinaryOperatorType opType = BinaryOperatorType.None;
            Expression leftSide = null, rightSide = null;
            bool wrapped = false;
            PrepareBinaryOperator(parend, out opType, out leftSide, out rightSide, out wrapped);
            Expression excludeResult = expession == leftSide ? rightSide : leftSide;
            if(excludeResult == null || excludeResult == expession) {
                return false;
            }
            if(Simplifier.Replace(parend.Parent as Expression, parend, excludeResult)) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The text comes from bool.ToString, so it is "True" or "False", and the typed value
        /// matches it.
        /// </summary>
        protected PrimitiveExpression GetBooleanExpression(bool value) {
            return new PrimitiveExpression(value.ToString()) {
                PrimitiveType = PrimitiveType.Boolean, PrimitiveValue = value
            };
        }

        /// <summary>
        /// The same node is skipped by reference so a term never matches itself; the first reversed
        /// match is returned, or null.
        /// </summary>
        protected Expression FindReversed(Expression expression, List<Expression> expressions) {
            foreach(Expression expr in expressions) {
                if(expression == expr) {
                    continue;
                }
                if(!IsReversedTo(expression, expr)) {
                    continue;
                }
                return expr;
            }
            return null;
        }

        /// <summary>
        /// Collects every term equal to expression, skipping expression itself and anything already
        /// in duplicates.
        /// </summary>
        protected List<Expression> FindDuplicates(Expression expression, List<Expression> duplicates,
            List<Expression> list) {
            List<Expression> result = new List<Expression>();
            foreach(Expression expr in list) {
                if(duplicates.Contains(expr) || expression == expr) {
                    continue;
                }
                if(!IsEqual(expression, expr)) {
                    continue;
                }
                result.Add(expr);
            }
            return result;
        }
    }
}
