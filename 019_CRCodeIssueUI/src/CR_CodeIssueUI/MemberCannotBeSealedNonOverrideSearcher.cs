/*
 * Flags a member marked sealed that is not also an override.
 */
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    public class MemberCannotBeSealedNonOverrideSearcher : BaseMembersCodeIssueSearcher
    {
        protected override bool MemberIsAppropriate(IMemberElement member)
        {
            return member.IsSealed;
        }

        protected override bool MemberHasIssue(IMemberElement member)
        {
            // For example, sealed override is accepted, while a plain sealed method is reported.
            return !member.IsOverride;
        }

        protected override string IssueMessage
        {
            get { return "Member cannot be sealed because it is not an override"; }
        }
    }
}
