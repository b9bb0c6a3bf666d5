/*
 * Adds "Default branch is missing" through the shared AddSwitchMessage for each switch statement
 * that the base SwitchMissesElseClause test flags.
 */
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;

namespace CR_CodeIssueUI
{
    public class SwitchMissesElseClauseSearcher : BaseSwitchCodeIssueSearcher
    {
        protected override void CheckSwitchStatement(CheckCodeIssuesEventArgs ea, ISwitchStatement switchStmt)
        {
            if (SwitchMissesElseClause(switchStmt))
                AddSwitchMessage(ea, switchStmt, "Default branch is missing");
        }
    }
}
