/*
 * Narrows the enumerable searcher to yield statements. ElementIsAppropriate turns away anything
 * that is not an IYieldStatement and otherwise asks YieldIsAppropriate, and ElementHasIssue
 * forwards to YieldHasIssue. Derived classes override the two virtual hooks; by default every
 * yield statement qualifies and none has an issue.
 */
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    public abstract class BaseYieldStatementCodeIssueSearcher : BaseEnumerableCodeIssueSearcher
    {
        protected override ElementTypeFilter GetElementTypeFilter()
        {
            return new ElementTypeFilter(typeof(IYieldStatement));
        }

        #region Internal members used by derivatives

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected override bool ElementIsAppropriate(IElement element)
        {
            var yieldStatement = element as IYieldStatement;
            if (yieldStatement == null)
                return false;                    // === EARLY EXIT HERE ===

            return YieldIsAppropriate(yieldStatement);
        }
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected override bool ElementHasIssue(ScopeResolveResult resolveResult, IElement element)
        {
            // The as-cast gives null for an element that is not an IYieldStatement, so
            // YieldHasIssue overrides may see a null argument if called with one.
            return YieldHasIssue(element as IYieldStatement);
        }

        #endregion

        protected virtual bool YieldIsAppropriate(IYieldStatement yieldStatement)
        {
            return true;
        }
        protected virtual bool YieldHasIssue(IYieldStatement yieldStatement)
        {
            return false;
        }
    }
}
