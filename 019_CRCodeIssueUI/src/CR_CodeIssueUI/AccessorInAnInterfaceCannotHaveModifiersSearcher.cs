/*
 * Flags an access modifier on an accessor of a property declared in an interface, through
 * overrides of BaseMembersCodeIssueSearcher.
 */
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    public class AccessorInAnInterfaceCannotHaveModifiersSearcher : BaseMembersCodeIssueSearcher
    {
        protected override bool MemberIsAppropriate(IMemberElement member)
        {
            // A property parent makes the member an accessor, and an interface parent type limits
            // the rule to interfaces.
            return member.Parent is IPropertyElement && member.ParentType is IInterfaceElement;
        }

        protected override bool MemberHasIssue(IMemberElement member)
        {
            // Any visibility other than the default counts as a modifier.
            return !member.IsDefaultVisibility;
        }

        protected override string IssueMessage
        {
            get { return "Accessor in an interface cannot have modifiers"; }
        }
    }
}
