/*
 * Flags an override member that is also marked virtual; member selection and reporting are left to
 * the base override searcher.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI {
	public class OverrideMemberCannotBeVirtualSearcher : BaseOverrideMembersCodeIssueSearcher {
		protected override bool MemberHasIssue(IMemberElement member) {
			return member.IsVirtual;
		}
		protected override string IssueMessage {
			get { return "Override member cannot be marked as virtual"; }
		}
	}
}
