/*
 * Flags a member whose parent type is not abstract. It supplies the test and the message as
 * overrides of BaseAbstractMembersCodeIssueSearcher.
 */
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    public class AbstractMemberCannotBeInNonabstractClassSearcher : BaseAbstractMembersCodeIssueSearcher
    {
        protected override bool MemberHasIssue(IMemberElement member)
        {
            var parentType = member.ParentType;
            // A member with no parent type is not reported, so only members found inside a type
            // can be flagged.
            if (parentType == null)
                return false;

            return !parentType.IsAbstract;
        }

        protected override string IssueMessage
        {
            get { return "Abstract member cannot be declared in nonabstract class"; }
        }
    }
}
