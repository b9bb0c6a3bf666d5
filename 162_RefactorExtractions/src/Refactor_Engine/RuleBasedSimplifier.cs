/*
 * Simplifies an expression with a BaseKnownRules instance. The recursive rule set is applied first
 * through ApplyRecursively, and the non-recursive set (such as outer-parenthesis removal) then
 * runs once on that result. A failure in either stage is logged rather than thrown, and whatever
 * the last completed stage produced is returned.
 */
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.General;

namespace Refactor_Engine
{
    public class RuleBasedSimplifier : IExpressionSimplifier
    {
        private BaseKnownRules _Rules;

        /// <summary>
        /// A null rule set is rejected here, so the null checks in the properties below cannot
        /// trigger after construction.
        /// </summary>
        public RuleBasedSimplifier(BaseKnownRules rules) : base()
        {
            if (rules == null)
                throw new System.ArgumentNullException("rules");
            _Rules = rules;
        }

        protected SimplificationRuleCollection RecursiveRules
        {
            get
            {
                if (_Rules == null)
                    return null;
                return _Rules.RecursiveRules;
            }
        }
        protected SimplificationRuleCollection NonRecursiveRules
        {
            get
            {
                if (_Rules == null)
                    return null;
                return _Rules.NonRecursiveRules;
            }
        }

        /// <summary>
        /// No empty check is needed: BaseKnownRules replaces a null collection with an empty one.
        /// </summary>
        private Expression ApplyRecursiveRules(Expression expression)
        {
            return this.RecursiveRules.ApplyRecursively(expression);
        }
        /// <summary>
        /// An empty or missing non-recursive set returns the input unchanged.
        /// </summary>
        private Expression ApplyNonRecursiveRules(Expression expression)
        {
            SimplificationRuleCollection rules = this.NonRecursiveRules;
            if (rules == null || rules.Count == 0)
                return expression;
            return rules.Apply(expression);
        }

        #region Static Logic
        public static RuleBasedSimplifier FromKnownRules(BaseKnownRules rules)
        {
            RuleBasedSimplifier simplifier = new RuleBasedSimplifier(rules);
            return simplifier;
        }
        #endregion

        /// <summary>
        /// Null input gives null. If the non-recursive stage throws, result still holds the output
        /// of the recursive stage; if the recursive stage throws, the input comes back.
        /// </summary>
        public Expression Simplify(Expression expression)
        {
            if (expression == null)
                return null;

            Expression result = expression;
            try
            {
                result = ApplyRecursiveRules(result);
                result = ApplyNonRecursiveRules(result);
            }
            catch (System.Exception e)
            {
                Log.SendException(string.Format("Rule based simplification has failed."), e);
            }

            return result;
        }
    }
}
