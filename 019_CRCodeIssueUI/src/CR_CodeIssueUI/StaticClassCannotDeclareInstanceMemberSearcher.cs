using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    /// <summary>
    /// Flags members of a static class that are not static.
    /// </summary>
    public class StaticClassCannotDeclareInstanceMemberSearcher : BaseMembersCodeIssueSearcher
    {
        /// <summary>
        /// An accessor is part of its property or event, not a member of its own.
        /// </summary>
        protected override bool MemberIsAppropriate(IMemberElement member)
        {
            ITypeElement type = member.ParentType;
            return type != null && type.IsStatic && member.IsMember;
        }
        /// <summary>
        /// Constants are static by nature and need no modifier.
        /// </summary>
        protected override bool MemberHasIssue(IMemberElement member)
        {
            IFieldElement field = member as IFieldElement;
            return !member.IsStatic && (field == null || !field.IsConst);
        }

        protected override string IssueMessage
        {
            get { return "Cannot declare instance member in a static class"; }
        }
    }
}
