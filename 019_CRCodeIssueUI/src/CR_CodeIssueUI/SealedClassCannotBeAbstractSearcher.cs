using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    /// <summary>
    /// Flags sealed classes that are also declared abstract.
    /// </summary>
    public class SealedClassCannotBeAbstractSearcher : BaseTypesCodeIssueSearcher
    {
        protected override bool TypeIsAppropriate(ITypeElement type)
        {
            return type.IsSealed;
        }
        protected override bool TypeHasIssue(ITypeElement type)
        {
            return type.IsAbstract;
        }

        protected override string IssueMessage
        {
            get { return "Sealed class cannot be abstract"; }
        }
    }
}
