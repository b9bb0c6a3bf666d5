using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    /// <summary>
    /// Flags static classes that are also declared sealed.
    /// </summary>
    public class StaticClassCannotBeSealedSearcher : BaseStaticTypesCodeIssueSearcher
    {
        protected override bool TypeHasIssue(ITypeElement type)
        {
            return type.IsSealed;
        }

        protected override string IssueMessage
        {
            get { return "Static class cannot be sealed"; }
        }
    }
}
