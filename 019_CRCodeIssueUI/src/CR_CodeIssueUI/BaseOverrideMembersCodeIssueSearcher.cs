/*
 * Narrows the members searcher so that a member counts as appropriate only when its IsOverride
 * flag is set.
 */
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    public abstract class BaseOverrideMembersCodeIssueSearcher : BaseMembersCodeIssueSearcher
    {
        protected override bool MemberIsAppropriate(IMemberElement member)
        {
            return member.IsOverride;
        }
    }
}
