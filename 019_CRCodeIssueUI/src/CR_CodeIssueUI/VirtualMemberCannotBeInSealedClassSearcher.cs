/*
 * Flags a member when its parent type is sealed, reporting the message below; a member with no
 * parent type is never flagged, and the base searcher chooses which members reach MemberHasIssue.
 */
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    public class VirtualMemberCannotBeInSealedClassSearcher : BaseVirtualMembersCodeIssueSearcher
    {
        protected override bool MemberHasIssue(IMemberElement member)
        {
            ITypeElement type = member.ParentType;
            if (type == null)
                return false;

            return type.IsSealed;
        }

        protected override string IssueMessage
        {
            get { return "Virtual member cannot be declared in sealed class"; }
        }
    }
}
