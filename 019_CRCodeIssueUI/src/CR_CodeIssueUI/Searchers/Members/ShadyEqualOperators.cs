/*
 * Reports == and != comparisons that appear inside the condition of an if statement. The abstract
 * base does the filtering, the null checks and the test for an if condition. Each subclass
 * supplies only CheckOpertor, which picks the operator, and IssueMessage, which gives the text. A
 * matching comparison anywhere else, such as in an assignment or a loop condition, is not
 * reported.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI.Searchers.Members {
    public abstract class BinaryOperatorExpressionCheckSearcher : BaseJavaScriptElementIterationSearcher
    {
        private IElementFilter _Filter;

        /// <summary>
        /// Returns true when the expression uses the operator this subclass reports.
        /// </summary>
        protected abstract bool CheckOpertor(IBinaryOperatorExpression expr);

        public override bool HasIssueForElement(IElement element, out SourceRange issueRange)
        {
            issueRange = SourceRange.Empty;
            var expression = element as IBinaryOperatorExpression;
            // A comparison with a missing operand is skipped before the operator is tested.
            if (expression == null || expression.LeftSide == null || expression.RightSide == null || !CheckOpertor(expression))
            {
                return false;
            }
            // Only the nearest enclosing if is looked at, so a comparison inside a nested if's
            // body is tested against that inner if's condition.
            var ifs = expression.GetParent(LanguageElementType.If) as IIfStatement;
            if (ifs != null && ifs.Condition != null)
            {
                // A comparison inside the if's body has the if as a parent but not its condition,
                // so this test keeps only the condition. Both a whole condition a == b and a
                // nested part such as (a == b) && c qualify.
                if (expression == ifs.Condition || expression.IsParentedBy(ifs.Condition))
                {
                    issueRange = new SourceRange(expression.FirstNameRange);
                    return true;
                }
            }
            return false;
        }

        public override IElementFilter Filter {
            get {
                if(_Filter == null){
                    _Filter = new ElementTypeFilter(typeof(IBinaryOperatorExpression));
                }
                return _Filter;
            }
        }

		public override CodeIssueType IssueType {
			get { return CodeIssueType.CodeSmell; }
		}
	}

    public class ShadyEqualToOperationUsageSearcher : BinaryOperatorExpressionCheckSearcher
    {
        protected override bool CheckOpertor(IBinaryOperatorExpression expr)
        {
            // ValueEquality is the == operator; the strict form is not matched.
            return expr.BinaryOperator == BinaryOperatorType.ValueEquality;
        }

        public override string IssueMessage {
            get { return "Suspicious equal-to operator usage"; }
        }
    }

    public class ShadyInequalToOperationUsageSearcher : BinaryOperatorExpressionCheckSearcher
    {
        protected override bool CheckOpertor(IBinaryOperatorExpression expr)
        {
            // NotEqual is the != operator; the strict form is not matched.
            return expr.BinaryOperator == BinaryOperatorType.NotEqual;
        }

        public override string IssueMessage
        {
            get { return "Suspicious unequal-to operator usage"; }
        }
    }
    
}
