/*
 * Gives the enumerable searcher base a filter for IExpression elements, a matching type check and
 * an issue message. ElementHasIssue returns false for every element it is given.
 */
using DevExpress.CodeRush.StructuralParser;


namespace CR_CodeIssueUI
{
	public class ComplexExpressionSearcher : BaseEnumerableCodeIssueSearcher
	{
		protected override ElementTypeFilter GetElementTypeFilter()
		{
			return new ElementTypeFilter(typeof(IExpression));
		}
		protected override bool ElementIsAppropriate(IElement element)
		{
			return element is IExpression;
		}
		protected override bool ElementHasIssue(ScopeResolveResult resolveResult, IElement element)
		{
			return false;
		}
		protected override string IssueMessage
		{
			get { return "Expression is complex"; }
		}
	}
}
