/*
 * Combines rule-based and truth-table simplification of a boolean expression, keeping the simplest
 * result after each stage. The rules run first, then the table simplifier on the best result so
 * far, then the rules again while the candidate is briefly attached to the original expression's
 * parent. Last, the result is put in parentheses when the original position needs them and the
 * result is not a plain reference.
 */
using System;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;

namespace Refactor_Engine
{
    public class MixedSimplifier : IExpressionSimplifier
    {
        private MacClaskiSimplifier   _MacClaski;
        private RuleBasedSimplifier _RuleBased;

        public MixedSimplifier()
        {
            _MacClaski = new MacClaskiSimplifier();
            // The rule-based part always uses the default BaseKnownRules sets.
            _RuleBased = RuleBasedSimplifier.FromKnownRules(new BaseKnownRules());
        }

        /// <summary>
        /// A reference whose qualifiers pass HasCleanReferences never needs parentheses.
        /// </summary>
        private bool IsSimpleEntity(Expression expression)
        {
            if (expression is ReferenceExpressionBase && QualifiedExpressionHelper.HasCleanReferences(expression))
                return true;

            return false;
        }
        /// <summary>
        /// No parentheses are needed with no parent expression, as a method-call argument, or when
        /// RedundantParensCheck is available for the original expression.
        /// </summary>
        private bool ExpressionNeedsParens(Expression expression)
        {
            if (expression == null)
                return false;

            Expression parentExpression = expression.Parent as Expression;
            if (parentExpression == null)
                return false;

            MethodCallExpression method = parentExpression as MethodCallExpression;
            if (method != null && method.Arguments != null)
                if (method.Arguments.Contains(expression))
                    return false;

            RedundantParensCheck check = new RedundantParensCheck();
            if (check.IsAvailable(expression))
                return false;

            return true;
        }
        private Expression SimplifyCore(Expression expression)
        {
            Expression result = expression;

            Expression simpleWithRules = _RuleBased.Simplify(result);
            result = ExpressionUtils.GetSimplest(result, simpleWithRules);

            Expression simpleWithTable = _MacClaski.Simplify(result);
            result = ExpressionUtils.GetSimplest(result, simpleWithTable);

            // The original expression is passed so its parent can be lent to the final rule pass.
            result = ApplyRules(expression, simpleWithTable, result);

            return result;
        }
        /// <summary>
        /// Rules run on result while either temp (if it has no parent) or result is attached to the
        /// original parent, so rules that look at context see the real surroundings. The finally
        /// block detaches it again, even if a rule throws.
        /// </summary>
        private Expression ApplyRules(Expression expression, Expression temp, Expression result)
        {
            var originalParent = expression.Parent;
            var parentlessExpression = ReferenceEquals(temp.Parent, null)? temp: result;

            try
            {
                if (originalParent != null)
                    parentlessExpression.SetParent(originalParent);

                temp = this._RuleBased.Simplify(result);
                result = ExpressionUtils.GetSimplest(result, temp);
                return result;
            }
            finally
            {
                if (originalParent != null)
                    parentlessExpression.SetParent(null);
            }
        }

        /// <summary>
        /// The parenthesis test uses the original expression's position, and the simple-entity test
        /// uses the simplified result.
        /// </summary>
        public Expression Simplify(Expression expression)
        {
            Expression result = SimplifyCore(expression);

            bool needsParens = ExpressionNeedsParens(expression);
            bool isSimpleEntity = this.IsSimpleEntity(result);
            if (needsParens && !isSimpleEntity)
                return new ParenthesizedExpression(result);

            return result;
        }
    }
}
