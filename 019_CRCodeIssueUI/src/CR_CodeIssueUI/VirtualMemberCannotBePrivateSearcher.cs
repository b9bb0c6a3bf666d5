/*
 * Flags a member declared private, whatever its parent type; the base searcher decides which
 * members are checked.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    public class VirtualMemberCannotBePrivateSearcher : BaseVirtualMembersCodeIssueSearcher
    {
        protected override bool MemberHasIssue(IMemberElement member)
        {
            return (member.Visibility == MemberVisibility.Private);
        }

        protected override string IssueMessage
        {
            get { return "Virtual member cannot be private"; }
        }
    }
}
