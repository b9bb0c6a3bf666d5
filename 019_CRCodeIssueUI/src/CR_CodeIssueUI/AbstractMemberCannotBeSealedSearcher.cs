/*
 * Flags a member marked sealed, supplying the test and the message as overrides of
 * BaseAbstractMembersCodeIssueSearcher.
 */
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    public class AbstractMemberCannotBeSealedSearcher : BaseAbstractMembersCodeIssueSearcher
    {
        protected override bool MemberHasIssue(IMemberElement member)
        {
            return member.IsSealed;
        }

        protected override string IssueMessage
        {
            get { return "Abstract member cannot be marked as sealed"; }
        }
    }
}
