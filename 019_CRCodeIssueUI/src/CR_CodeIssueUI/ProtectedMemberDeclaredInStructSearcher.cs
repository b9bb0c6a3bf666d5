/*
 * Flags a protected or protected internal member whose parent type is a struct, because structs
 * cannot be inherited; members of classes, or members with no parent type, pass.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI {
	public class ProtectedMemberDeclaredInStructSearcher : BaseMembersCodeIssueSearcher {
		protected override bool MemberIsAppropriate(IMemberElement member) {
			return member.Visibility == MemberVisibility.Protected || member.Visibility == MemberVisibility.ProtectedInternal;
		}
		protected override bool MemberHasIssue(IMemberElement member) {
			ITypeElement type = member.ParentType;
			return type != null && type is IStructElement;
		}
		protected override string IssueMessage {
			get { return "Protected member cannot be declared in struct"; }
		}
	}
}
