/*
 * Marks a switch statement with no case statements as dead code, wording the message by language.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI {
	public class RedundantEmptySwitchStatementSearcher : BaseSwitchCodeIssueSearcher {
		protected override void CheckSwitchStatement(CheckCodeIssuesEventArgs ea, ISwitchStatement switchStmt) {
			if (switchStmt.CaseStatements.Count == 0) {
				// Basic code gets "Empty select statement" and other languages get "Empty switch
				// statement". Passing false to string.Compare makes the match case-sensitive.
				bool isBasic = (0 == string.Compare(ParserServices.LanguageService.GetLanguageID(ea.Scope), "Basic", false));
				if (!ea.IsSuppressed(switchStmt))
					ea.AddDeadCode(switchStmt.FirstNameRange, isBasic ? "Empty select statement" : "Empty switch statement");
			}
		}
	}
}
