/*
 * Reports a switch statement only when it has no default case and the base MissesEnumElementCase
 * test flags it; the message is added through AddSwitchMessage.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    public class SwitchMissesEnumElementCaseSearcher : BaseSwitchCodeIssueSearcher
    {
        protected override void CheckSwitchStatement(CheckCodeIssuesEventArgs ea, ISwitchStatement switchStmt)
        {
            // if there is a default element - abandon whole concept
            if (HasDefaultCase(switchStmt))
                return;

            if (!MissesEnumElementCase(switchStmt))
                return;

            AddSwitchMessage(ea, switchStmt, "Case statements do not explicitly handle all enum values");
        }
    }
}
