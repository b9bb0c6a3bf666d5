/*
 * Reports a yield return whose nearest enclosing try is directly followed by a catch clause; yield
 * break and Visual Basic code are exempt.
 */
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI { 
  public class CannotYieldInTheBodyOfATryBlockWithACatchClauseSearcher : BaseYieldStatementCodeIssueSearcher { 
    protected override bool YieldHasIssue(IYieldStatement yieldStatement) { 
      // Visual Basic allows a yield in a try block that has a catch clause.
      if ((yieldStatement == null || yieldStatement is IYieldBreakStatement || ParserServices.LanguageService.GetLanguageID(yieldStatement) == "Basic")) { 
        return false; 
      } 
      ITryStatement tryStatement = (yieldStatement.GetParent(LanguageElementType.Try) as ITryStatement); 
      // Only the nearest enclosing try and the sibling right after it are examined.
      return (tryStatement != null && tryStatement.NextSibling is ICatchStatement); 
    }

    protected override string IssueMessage {
      get { return "Cannot yield in the body of a try block with a catch clause"; }
    }
  } 
} 
