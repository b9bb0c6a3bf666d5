/*
 * Narrows the enumerable searcher to variable declaration statements. ElementIsAppropriate turns
 * away anything that is not an IVariableDeclarationStatement and otherwise asks
 * VariableIsAppropriate, and ElementHasIssue forwards to VariableHasIssue. By default every
 * variable qualifies and none has an issue.
 */
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    public abstract class BaseVariablesCodeIssueSearcher : BaseEnumerableCodeIssueSearcher
    {
        protected override ElementTypeFilter GetElementTypeFilter()
        {
            return new ElementTypeFilter(typeof(IVariableDeclarationStatement));
        }

        #region Internal members used by derivatives

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected override bool ElementIsAppropriate(IElement element)
        {
            var variable = element as IVariableDeclarationStatement;
            if (variable == null)
                return false;                    // === EARLY EXIT HERE ===

            return VariableIsAppropriate(variable);
        }
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected override bool ElementHasIssue(ScopeResolveResult resolveResult, IElement element)
        {
            // Unlike the other element searchers, this passes resolveResult on to the hook, so
            // overrides can use scope resolution. The as-cast gives null for an element of another
            // kind.
            return VariableHasIssue(resolveResult, element as IVariableDeclarationStatement);
        }

        #endregion

        protected virtual bool VariableIsAppropriate(IVariableDeclarationStatement variable)
        {
            return true;
        }
        protected virtual bool VariableHasIssue(ScopeResolveResult resolveResult, IVariableDeclarationStatement variable)
        {
            return false;
        }
    }
}
