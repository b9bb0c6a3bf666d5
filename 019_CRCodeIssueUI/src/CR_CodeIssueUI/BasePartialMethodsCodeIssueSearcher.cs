/*
 * Restricts the method searcher to partial methods by using IsPartial as the appropriateness test.
 */
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    public abstract class BasePartialMethodsCodeIssueSearcher : BaseMethodsCodeIssueSearcher
    {
        protected override bool MethodIsAppropriate(IMethodElement method)
        {
            return method.IsPartial;
        }
    }
}
