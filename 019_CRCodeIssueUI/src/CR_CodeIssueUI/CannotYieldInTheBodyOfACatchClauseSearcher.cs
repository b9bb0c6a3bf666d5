/*
 * Reports a yield statement that has a catch clause anywhere among its ancestors; yield break and
 * null are exempt.
 */
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI { 
  public class CannotYieldInTheBodyOfACatchClauseSearcher : BaseYieldStatementCodeIssueSearcher { 
    protected override bool YieldHasIssue(IYieldStatement yieldStatement) { 
      if ((yieldStatement == null || yieldStatement is IYieldBreakStatement)) { 
        return false; 
      } 
      return (yieldStatement.GetParent(LanguageElementType.Catch) != null); 
    }

    protected override string IssueMessage {
      get { return "Cannot yield in the body of a catch clause"; }
    }
  } 
} 
