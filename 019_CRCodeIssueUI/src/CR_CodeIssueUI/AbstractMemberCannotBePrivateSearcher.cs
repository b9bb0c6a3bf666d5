/*
 * Flags a member whose visibility is private, giving the test and the message through overrides of
 * BaseAbstractMembersCodeIssueSearcher.
 */
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    public class AbstractMemberCannotBePrivateSearcher : BaseAbstractMembersCodeIssueSearcher
    {
        protected override bool MemberHasIssue(IMemberElement member)
        {
            // Any other MemberVisibility value is not reported.
            return member.Visibility == MemberVisibility.Private;
        }

        protected override string IssueMessage
        {
            get { return "Abstract member cannot be private"; }
        }
    }
}
