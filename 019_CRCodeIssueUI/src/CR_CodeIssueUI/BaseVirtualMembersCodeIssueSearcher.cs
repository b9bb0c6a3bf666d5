/*
 * Narrows the members searcher so that a member counts as appropriate only when its IsVirtual flag
 * is set.
 */
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    public abstract class BaseVirtualMembersCodeIssueSearcher : BaseMembersCodeIssueSearcher
    {
        protected override bool MemberIsAppropriate(IMemberElement member)
        {
            return member.IsVirtual;
        }
    }
}
