/*
 * Flags a member marked virtual, supplying the test and the message as overrides of
 * BaseAbstractMembersCodeIssueSearcher.
 */
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    public class AbstractMemberCannotBeVirtualSearcher : BaseAbstractMembersCodeIssueSearcher
    {
        protected override bool MemberHasIssue(IMemberElement member)
        {
            return member.IsVirtual;
        }

        protected override string IssueMessage
        {
            get { return "Abstract member cannot be marked as virtual"; }
        }
    }
}
