using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    /// <summary>
    /// Flags protected members of a static class.
    /// </summary>
    public class StaticClassMemberCannotBeProtectedSearcher : BaseMembersCodeIssueSearcher
    {
        protected override bool MemberIsAppropriate(IMemberElement member)
        {
            ITypeElement type = member.ParentType;
            return type != null && type.IsStatic;
        }
        protected override bool MemberHasIssue(IMemberElement member)
        {
            return member.Visibility == MemberVisibility.Protected || member.Visibility == MemberVisibility.ProtectedInternal;
        }

        protected override string IssueMessage
        {
            get { return "Static class cannot contain protected member"; }
        }
    }
}
