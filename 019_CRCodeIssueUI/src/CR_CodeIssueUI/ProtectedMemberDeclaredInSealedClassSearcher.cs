/*
 * Hints that a protected or protected internal member of a sealed type is in effect private, and
 * skips overrides, which must keep the visibility of the member they override.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI {
	public class ProtectedMemberDeclaredInSealedClassSearcher : BaseMembersCodeIssueSearcher {
		protected override bool MemberIsAppropriate(IMemberElement member) {
			return member.Visibility == MemberVisibility.Protected || member.Visibility == MemberVisibility.ProtectedInternal;
		}
		protected override bool MemberHasIssue(IMemberElement member) {
			ITypeElement type = member.ParentType;
			// Members with no parent type are not flagged.
			return type != null && type.IsSealed && !member.IsOverride;
		}
		protected override CodeIssueType IssueType {
			get {
				return CodeIssueType.Hint;
			}
		}
		protected override string IssueMessage {
			get { return "Protected member in sealed type will be private"; }
		}
	}
}
