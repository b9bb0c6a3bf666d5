/*
 * Supplies the finally-block rule to the base searcher: a finally block with no code is reported
 * as dead code with the message "Empty finally block".
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI {
	public class RedundantFinallyBlockSearcher : BaseFinallyStatementCodeIssueSearcher {
		protected override bool FinallyHasIssue(IFinallyStatement finallyStatement) {
			return !HasCode(finallyStatement, false);
		}
		protected override CodeIssueType IssueType { get { return CodeIssueType.DeadCode; } }
		protected override string IssueMessage { get { return "Empty finally block"; } }
	}
}
