/*
 * Through the catch-statement base, it accepts only a catch with no catch sibling on either side,
 * so a lone catch. It reports that catch as a hint when it contains no code.
 */
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI {
	public class EmptyGeneralCatchStatementSearcher : BaseCatchStatementCodeIssueSearcher {
		protected override bool CatchIsAppropriate(ICatchStatement catchStatement) {
			return !(catchStatement.PreviousSibling is ICatchStatement) && !(catchStatement.NextSibling is ICatchStatement);
		}
		protected override bool CatchHasIssue(ICatchStatement catchStatement) {
			return !base.HasCode(catchStatement, false);
		}
		protected override DevExpress.CodeRush.Core.CodeIssueType IssueType {
			get { return DevExpress.CodeRush.Core.CodeIssueType.Hint; }
		}
		protected override string IssueMessage {
			get { return "Catch block is empty"; }
		}
	}
}
