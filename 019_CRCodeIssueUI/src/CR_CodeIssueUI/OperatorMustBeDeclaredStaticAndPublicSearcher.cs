/*
 * Flags an operator that lacks static or has any visibility other than public; either fault alone
 * is enough, so a private static operator is flagged.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI {
	public class OperatorMustBeDeclaredStaticAndPublicSearcher : BaseOperatorsCodeIssueSearcher {
		protected override bool MethodHasIssue(IMethodElement method) {
			return !method.IsStatic || method.Visibility != MemberVisibility.Public;
		}
		protected override string IssueMessage {
			get { return "Operator must be declared static and public"; }
		}
	}
}
