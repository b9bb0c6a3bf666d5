using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    /// <summary>
    /// Flags delegates declared static.
    /// </summary>
    public class DelegateCannotBeStaticSearcher : BaseTypesCodeIssueSearcher
    {
        protected override bool TypeIsAppropriate(ITypeElement type)
        {
            return type.ElementType == LanguageElementType.Delegate;
        }
        protected override bool TypeHasIssue(ITypeElement type)
        {
            return type.IsStatic;
        }

        protected override string IssueMessage
        {
            get { return "Delegate cannot be marked static"; }
        }
    }
}
