/*
 * Builds the two rule sets a rule-based simplifier applies to boolean expressions, and defines two
 * of those rules. BaseKnownRules fills its recursive and non-recursive collections once, in its
 * constructor, through virtual factory methods that subclasses can override.
 * CombineRelationsInOrOperationRule merges an OR of a strict comparison and an equality into one
 * non-strict comparison. ConditionalExpressionRule turns a ternary whose branches are both boolean
 * literals into the condition, its negation, or a constant.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_Engine
{
    public class BaseKnownRules
    {
        private SimplificationRuleCollection _RecursiveRules;
        private SimplificationRuleCollection _NonRecursiveRules;

        /// <summary>
        /// The constructor calls virtual methods, so an override runs before any field a subclass's
        /// own constructor sets.
        /// </summary>
        public BaseKnownRules()
        {
            _RecursiveRules = CreateRecursiveRules();
            _NonRecursiveRules = CreateNonRecursiveRules();
        }

        /// <summary>
        /// Ten rules are added in this sequence; a subclass can override this to supply a different
        /// set.
        /// </summary>
        protected virtual SimplificationRuleCollection CreateRecursiveRules()
        {
            SimplificationRuleCollection collection = new SimplificationRuleCollection();
            collection.Add(new RemoveExtraEqualityInOrOperationRule());
            collection.Add(new CombineRelationsInOrOperationRule());
            collection.Add(new RemoveExtraComparisonInLogicalAndRule());
            collection.Add(new RemoveRedundantParensRule());
            collection.Add(new RemoveParensFromRelationRule());
            collection.Add(new OpenParensAfterSubtractionRule());
            collection.Add(new LogicalAndRule());
            collection.Add(new LogicalOrRule());
            collection.Add(new ConditionalExpressionRule());
            collection.Add(new RelationExpressionRule());
            
            return collection;
        }
        /// <summary>
        /// Outer-parenthesis removal is kept apart from the recursive set; RuleBasedSimplifier
        /// applies this set once, after the recursive pass.
        /// </summary>
        protected virtual SimplificationRuleCollection CreateNonRecursiveRules()
        {
            SimplificationRuleCollection collection = new SimplificationRuleCollection();
            collection.Add(new RemoveOuterParensRule());
            return collection;
        }

        #region Properties
        /// <summary>
        /// If an override of CreateRecursiveRules returned null, the getter replaces it with an
        /// empty collection, so callers never get null.
        /// </summary>
        public SimplificationRuleCollection RecursiveRules
        {
            get 
            {
                if (_RecursiveRules == null)
                    _RecursiveRules = new SimplificationRuleCollection();
                return _RecursiveRules; 
            }
        }
        /// <summary>
        /// Same null-to-empty replacement as RecursiveRules, for a null from
        /// CreateNonRecursiveRules.
        /// </summary>
        public SimplificationRuleCollection NonRecursiveRules
        {
            get
            {
                if (_NonRecursiveRules == null)
                    _NonRecursiveRules = new SimplificationRuleCollection();
                return _NonRecursiveRules;
            }
        }
        #endregion
    }
    public class CombineRelationsInOrOperationRule : LogicAndRelationsOperationRule
    {
        /// <summary>
        /// Both operands must be RelationalOperation, or the casts throw. For x &gt; 5 || x == 5
        /// the right operator is Equal, so the left one (GreaterThan) is widened to
        /// GreaterThanOrEqual, giving x &gt;= 5.
        /// </summary>
        protected override Expression ApplyRule(Expression first, Expression second)
        {
            RelationalOperation leftSide = (RelationalOperation)first;
            RelationalOperation rightSide = (RelationalOperation)second;

            RelationalOperator op = this.GetRelationalOperator(leftSide.RelationalOperator, rightSide.RelationalOperator);
            if (this.RelationalOperatorShouldBeInverted(leftSide, rightSide))
                op = this.InvertRelationalOperator(op);

            // The new relation always takes its operands from the left-hand comparison; only the
            // operator comes from both sides.
            Expression left = leftSide.LeftSide;
            Expression right = leftSide.RightSide;

            return new RelationalOperation(left, op, right);
        }

        #region Static Logic
        /// <summary>
        /// Widens a strict operator to its non-strict form; any other operator comes back
        /// unchanged.
        /// </summary>
        private RelationalOperator GetRelationalOperator(RelationalOperator op)
        {
            if (op == RelationalOperator.GreaterThan)
                return RelationalOperator.GreaterThanOrEqual;
            else if (op == RelationalOperator.LessThan)
                return RelationalOperator.LessThanOrEqual;

            return op;
        }
        /// <summary>
        /// The operator that is not Equal gets widened; when neither side is Equal, the left
        /// operator is returned as it is.
        /// </summary>
        private RelationalOperator GetRelationalOperator(RelationalOperator left, RelationalOperator right)
        {
            if (left == RelationalOperator.Equal)
                return GetRelationalOperator(right);
            else if (right == RelationalOperator.Equal)
                return GetRelationalOperator(left);

            return left;
        }
        #endregion

        /// <summary>
        /// Only strict greater-than and less-than comparisons qualify for this rule.
        /// </summary>
        protected override bool CheckRelationalOperator(RelationalOperator op)
        {
            return (op == RelationalOperator.GreaterThan || op == RelationalOperator.LessThan);
        }
        /// <summary>
        /// A null operation is rejected; both the short-circuit and the non-short-circuit OR are
        /// accepted.
        /// </summary>
        protected override bool CheckLogicalOperation(LogicalOperation operation)
        {
            if (operation == null)
                return false;

            LogicalOperator op = operation.LogicalOperator;
            if (op == LogicalOperator.OrElse || op == LogicalOperator.Or)
                return true;

            return false;
        }
    }
    public class ConditionalExpressionRule : SimplificationRule
    {
        /// <summary>
        /// The cast uses as with no null check, so this relies on the expression being a
        /// ConditionalExpression, which IsAvailable tests. Mappings: c ? true : false gives c, c ?
        /// false : true gives !c, and matching branches give that constant. Any other mix returns
        /// the input unchanged.
        /// </summary>
        protected override Expression ApplyRule(Expression expression)
        {
            ConditionalExpression expr = expression as ConditionalExpression;
            if (this.IsTrueLiteral(expr.TrueExpression))
            {
                if (this.IsFalseLiteral(expr.FalseExpression))
                    return expr.Condition;
                else if (this.IsTrueLiteral(expr.FalseExpression))
                    return ExpressionUtils.PrimitiveExpression(true);
            }
            else if (this.IsFalseLiteral(expr.TrueExpression))
            {
                if (this.IsTrueLiteral(expr.FalseExpression))
                    return ExpressionUtils.LogicalInversion(expr.Condition);
                else if (this.IsFalseLiteral(expr.FalseExpression))
                    return ExpressionUtils.PrimitiveExpression(false);
            }

            return expression;
        }
        /// <summary>
        /// Only ternaries whose two branches are both boolean primitives qualify.
        /// </summary>
        public override bool IsAvailable(Expression expression)
        {
            ConditionalExpression expr = expression as ConditionalExpression;
            if (expr == null)
                return false;

            return this.IsBoolPrimitive(expr.TrueExpression) && this.IsBoolPrimitive(expr.FalseExpression);
        }
    }
}
