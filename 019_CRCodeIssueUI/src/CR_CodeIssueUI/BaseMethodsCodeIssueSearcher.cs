/*
 * Narrows the enumerable searcher to method elements. The filter selects
 * LanguageElementType.Method, ElementIsAppropriate turns away anything that is not an
 * IMethodElement and otherwise asks MethodIsAppropriate, and ElementHasIssue forwards to
 * MethodHasIssue. Derived classes override these two virtual hooks; by default every method
 * qualifies and none has an issue.
 */
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    public abstract class BaseMethodsCodeIssueSearcher : BaseEnumerableCodeIssueSearcher
    {
        protected override ElementTypeFilter GetElementTypeFilter()
        {
            return new ElementTypeFilter(LanguageElementType.Method);
        }

        #region Internal members used by derivatives

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected override bool ElementIsAppropriate(IElement element)
        {
            var method = element as IMethodElement;
            if (method == null)
                return false;                    // === EARLY EXIT HERE ===

            return MethodIsAppropriate(method);
        }
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected override bool ElementHasIssue(ScopeResolveResult resolveResult, IElement element)
        {
            // The as-cast gives null for an element that is not an IMethodElement, so a
            // MethodHasIssue override can receive null if it is reached that way.
            return MethodHasIssue(element as IMethodElement);
        }

        #endregion

        protected virtual bool MethodIsAppropriate(IMethodElement method)
        {
            return true;
        }
        protected virtual bool MethodHasIssue(IMethodElement method)
        {
            return false;
        }
    }
}
