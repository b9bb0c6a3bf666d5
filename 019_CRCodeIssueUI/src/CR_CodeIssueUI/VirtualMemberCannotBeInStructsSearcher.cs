/*
 * Flags a member whose parent type is a struct declaration; members with no parent type are not
 * flagged, and which members are passed to MemberHasIssue is up to the base searcher.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;

namespace CR_CodeIssueUI
{
    public class VirtualMemberCannotBeInStructsSearcher : BaseVirtualMembersCodeIssueSearcher
    {
        protected override bool MemberHasIssue(IMemberElement member)
        {
            ITypeElement memberParentStructure = member.ParentType;
            if (memberParentStructure == null)
                return false;

            return memberParentStructure is IStructElement;
        }

        protected override string IssueMessage
        {
            get { return "Virtual member cannot be declared in structures"; }
        }
    }
}
