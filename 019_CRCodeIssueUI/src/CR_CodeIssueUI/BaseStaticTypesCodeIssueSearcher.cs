/*
 * Narrows the types searcher so that a type counts as appropriate only when its IsStatic flag is
 * set.
 */
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    public abstract class BaseStaticTypesCodeIssueSearcher : BaseTypesCodeIssueSearcher
    {
        protected override bool TypeIsAppropriate(ITypeElement type)
        {
            return type.IsStatic;
        }
    }
}
