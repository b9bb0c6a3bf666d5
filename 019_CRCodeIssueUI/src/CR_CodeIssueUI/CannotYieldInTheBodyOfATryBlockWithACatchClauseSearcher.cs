using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI { 
  public class CannotYieldInTheBodyOfATryBlockWithACatchClauseSearcher : BaseYieldStatementCodeIssueSearcher { 
    protected override bool YieldHasIssue(IYieldStatement yieldStatement) { 
      if ((yieldStatement == null || yieldStatement is IYieldBreakStatement)) { 
        return false; 
      } 
      ITryStatement tryStatement = (yieldStatement.GetParent(LanguageElementType.TryStatement) as ITryStatement); 
      // Only the nearest enclosing try is checked, and it counts as having a catch only when its
      // next sibling is a catch.
      return (tryStatement != null && tryStatement.NextSibling is ICatchStatement); 
    }

    protected override string IssueMessage {
      get { return "Cannot yield in the body of a try block with a catch clause"; }
    }
  } 
} 
