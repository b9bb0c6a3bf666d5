/*
 * Restricts the method searcher to class operator declarations by using IsClassOperator as the
 * appropriateness test.
 */
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    public abstract class BaseOperatorsCodeIssueSearcher : BaseMethodsCodeIssueSearcher
    {
        protected override bool MethodIsAppropriate(IMethodElement method)
        {
            return method.IsClassOperator;
        }
    }
}
