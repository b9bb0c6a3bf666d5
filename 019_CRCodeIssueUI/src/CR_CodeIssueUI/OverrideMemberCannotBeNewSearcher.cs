/*
 * Flags an override member that also carries the new modifier; the base override searcher supplies
 * the members and does the reporting.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI {
	public class OverrideMemberCannotBeNewSearcher : BaseOverrideMembersCodeIssueSearcher {
		protected override bool MemberHasIssue(IMemberElement member) {
			return member.IsNew;
		}
		protected override string IssueMessage {
			get { return "Override member cannot be marked as new"; }
		}
	}
}
