/*
 * Flags an override whose visibility differs from that of the base member the resolver finds; a
 * member with no resolvable base is skipped.
 */
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;

namespace CR_CodeIssueUI {
	public class OverrideMemberCannotChangeAccessRightsSearcher : BaseOverrideMembersCodeIssueSearcher {
		protected override bool MemberHasIssue(IMemberElement member) {
			IMemberElement baseMember = ParserServices.SourceTreeResolver.GetBaseMember(member);
			if(baseMember == null)
				return false;
			if(member.IsOverride) {
				if(baseMember.IsVirtual || baseMember.IsAbstract) {
					// A virtual or abstract protected internal base is exempt whatever the
					// override's visibility, because C# lets an override from another assembly
					// declare it protected.
					if(baseMember.Visibility == MemberVisibility.ProtectedInternal)
						return false;
				}
			}
			return member.Visibility != baseMember.Visibility;
		}
		protected override string IssueMessage {
			get { return "Override member cannot change access rights"; }
		}
	}
}
