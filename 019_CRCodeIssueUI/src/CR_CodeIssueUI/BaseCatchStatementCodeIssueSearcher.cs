/*
 * Scans a scope for catch clauses and passes each one to two overridable checks:
 * CatchIsAppropriate picks which clauses to test, and CatchHasIssue decides whether a clause is
 * reported. If neither is overridden, every catch statement passes the first check but none is
 * reported, so a subclass must at least override CatchHasIssue.
 */
using System.ComponentModel;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI {
  public abstract class BaseCatchStatementCodeIssueSearcher : BaseEnumerableCodeIssueSearcher {
    protected override ElementTypeFilter GetElementTypeFilter() {
      return new ElementTypeFilter(LanguageElementType.CatchClause);
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    protected override bool ElementIsAppropriate(IElement element) {
      ICatchStatement catchStatement = element as ICatchStatement;
      if (catchStatement == null)
        return false;
      return CatchIsAppropriate(catchStatement);
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    protected override bool ElementHasIssue(ScopeResolveResult resolveResult, IElement element) {
      return CatchHasIssue(element as ICatchStatement);
    }

    protected virtual bool CatchIsAppropriate(ICatchStatement catchStatement) {
      return true;
    }
    protected virtual bool CatchHasIssue(ICatchStatement catchStatement) {
      return false;
    }
  }
}
