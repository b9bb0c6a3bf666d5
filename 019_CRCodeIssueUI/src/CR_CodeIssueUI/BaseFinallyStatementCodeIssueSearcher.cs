/*
 * Scans a scope for finally blocks and runs FinallyIsAppropriate, then FinallyHasIssue, on each
 * one found. The defaults accept every finally statement and report none, so a subclass overrides
 * FinallyHasIssue, and optionally FinallyIsAppropriate, to flag blocks. The casts in the overrides
 * let both hooks take the finally statement type directly.
 */
using System.ComponentModel;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI {
  public abstract class BaseFinallyStatementCodeIssueSearcher : BaseEnumerableCodeIssueSearcher {
    protected override ElementTypeFilter GetElementTypeFilter() {
      return new ElementTypeFilter(LanguageElementType.Finally);
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    protected override bool ElementIsAppropriate(IElement element) {
      IFinallyStatement finallyStatement = element as IFinallyStatement;
      if (finallyStatement == null)
        return false;
      return FinallyIsAppropriate(finallyStatement);
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    protected override bool ElementHasIssue(ScopeResolveResult resolveResult, IElement element) {
      return FinallyHasIssue(element as IFinallyStatement);
    }

    protected virtual bool FinallyIsAppropriate(IFinallyStatement finallyStatement) {
      return true;
    }
    protected virtual bool FinallyHasIssue(IFinallyStatement finallyStatement) {
      return false;
    }
  }
}
