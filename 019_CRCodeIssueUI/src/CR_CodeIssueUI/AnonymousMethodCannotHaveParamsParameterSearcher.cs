/*
 * Finds anonymous methods written with the delegate keyword that declare a params parameter, and
 * reports the name of each such parameter. ElementHasIssue fills the _IssueRanges field,
 * GetIssueRanges yields that same list, and CleanUp drops it. The three calls share that state, so
 * for one element they depend on coming in that order.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    public class AnonymousMethodCannotHaveParamsParameterSearcher : BaseEnumerableCodeIssueSearcher
    {
        List<TextRange> _IssueRanges;

        protected override ElementTypeFilter GetElementTypeFilter()
        {
            return new ElementTypeFilter(LanguageElementType.AnonymousMethodExpression);
        }

        protected override bool ElementIsAppropriate(IElement element)
        {
            IAnonymousMethodExpression anonymousMethod = element as IAnonymousMethodExpression;
            if (anonymousMethod == null)
                return false;

            // A lambda can pass the cast above, so it is rejected here and only delegate-style
            // anonymous methods are checked.
            if (anonymousMethod is ILambdaExpression)
                return false;

            return true;
        }

        protected override bool ElementHasIssue(ScopeResolveResult resolveResult, IElement element)
        {   
            IAnonymousMethodExpression anonymous = (IAnonymousMethodExpression)element;
            if (anonymous.Parameters.Count == 0)
                return false;

            // A new list is built for each element; for example, parameters (int a, params int[]
            // b) leave one range, the name b, and the result is true.
            _IssueRanges = new List<TextRange>();
            foreach (IParameterElement parameter in anonymous.Parameters)
            {
                if (parameter.IsParamArray)
                    _IssueRanges.Add(parameter.FirstNameRange);
            }

            return (_IssueRanges.Count > 0);
        }

        protected override IEnumerable<TextRange> GetIssueRanges(IElement element)
        {
            foreach (TextRange range in _IssueRanges)
                yield return range;
        }

        protected override string IssueMessage
        {
            get { return "Anonymous method cannot have 'params' parameter"; }
        }

        protected override void CleanUp()
        {
            _IssueRanges = null;
        }
    }
}
