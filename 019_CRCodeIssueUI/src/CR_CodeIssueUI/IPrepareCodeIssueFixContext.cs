/*
 * Declares a two-step contract: PrepareContext for a given code issue, then GetContext to read
 * back a SmartTagContext.
 */
using DevExpress.CodeRush.Core;

namespace CR_CodeIssueUI
{
    public interface IPrepareCodeIssueFixContext
    {
        void PrepareContext(CodeIssue issue);
        SmartTagContext GetContext();
    }
}
