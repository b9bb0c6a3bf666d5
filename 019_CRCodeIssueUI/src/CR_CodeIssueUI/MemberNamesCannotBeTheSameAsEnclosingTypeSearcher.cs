/*
 * Flags any member other than a constructor whose name matches the name of its declaring type,
 * with case sensitivity taken from the member's language.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI {
	public class MemberNamesCannotBeTheSameAsEnclosingTypeSearcher : BaseMembersCodeIssueSearcher {
		protected override bool MemberIsAppropriate(IMemberElement member) {
			return !ElementFilters.IsConstructor(member);
		}
		protected override bool MemberHasIssue(IMemberElement member) {
			ITypeElement parentType = member.ParentType;
			// Members with no parent type and members of interfaces are never flagged.
			if(parentType == null || parentType is IInterfaceElement)
				return false;
			return SourceModelUtils.NamesMatch(parentType.Name, member.Name, IsCaseSensitive(member));
		}
		protected override string IssueMessage {
			get { return "Member names cannot be the same as their enclosing type"; }
		}
	}
}
