/*
 * Reports every yield statement, yield break included, that has a finally clause anywhere among
 * its ancestors.
 */
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI { 
  public class CannotYieldInTheBodyOfAFinallyClauseSearcher : BaseYieldStatementCodeIssueSearcher { 
    protected override bool YieldHasIssue(IYieldStatement yieldStatement) {
      return (yieldStatement.GetParent(LanguageElementType.Finally) != null); 
    }

    protected override string IssueMessage {
      get { return "Cannot yield in the body of a finally clause"; }
    }
  } 
} 
