/*
 * Reports lambda expressions that declare a 'params' parameter, underlining each such parameter's
 * name. ElementHasIssue collects the ranges into a shared field, GetIssueRanges yields them
 * afterwards for the same element, and CleanUp releases the list.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI {
    public class LambdaExpressionCannotHaveParamsParameterSearcher : BaseEnumerableCodeIssueSearcher {
        /// <summary>
        /// Name ranges of the params parameters found by the most recent ElementHasIssue call.
        /// </summary>
        List<TextRange> _IssueRanges;

        protected override ElementTypeFilter GetElementTypeFilter() {
            return new ElementTypeFilter(LanguageElementType.LambdaExpression, LanguageElementType.LambdaFunctionExpression);
        }
        protected override bool ElementIsAppropriate(IElement element) {
            return element is ILambdaExpression;
        }
        protected override bool ElementHasIssue(ScopeResolveResult resolveResult, IElement element) {
            ILambdaExpression expression = (ILambdaExpression)element;
            if (expression.Parameters.Count == 0)
                return false;

            // A new list for each checked lambda keeps ranges from earlier elements out of the
            // report.
            _IssueRanges = new List<TextRange>();
            foreach (IParameterElement parameter in expression.Parameters) {
                // For (int a, params int[] b), only b's name range is added, so the count is 1 and
                // an issue is reported.
                if (parameter.IsParamArray)
                    _IssueRanges.Add(parameter.FirstNameRange);
            }
            return _IssueRanges.Count > 0;
        }
        protected override IEnumerable<TextRange> GetIssueRanges(IElement element) {
            // The iterator is lazy, so it reads the list when the caller enumerates it, not when
            // this method is called.
            foreach (TextRange range in _IssueRanges) {
                yield return range;
            }
        }
        protected override string IssueMessage { get { return "Lambda expression cannot have 'params' parameter"; } }
        protected override void CleanUp() {
            _IssueRanges = null;
        }
    }
}
