/*
 * Narrows the enumerable searcher to type elements. ElementIsAppropriate turns away anything that
 * is not an ITypeElement and otherwise asks TypeIsAppropriate, and ElementHasIssue forwards to
 * TypeHasIssue. By default every type qualifies and none has an issue.
 */
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    public abstract class BaseTypesCodeIssueSearcher : BaseEnumerableCodeIssueSearcher
    {
        protected override ElementTypeFilter GetElementTypeFilter()
        {
            return new ElementTypeFilter(typeof(ITypeElement));
        }

        #region Internal members used by derivatives

        protected override bool ElementIsAppropriate(IElement element)
        {
            ITypeElement type = element as ITypeElement;
            if (type == null)
                return false;                         // === EARLY EXIT ===

            return TypeIsAppropriate(type);
        }
        protected override bool ElementHasIssue(ScopeResolveResult resolveResult, IElement element)
        {
            // The as-cast gives null for a non-type element, so TypeHasIssue overrides may receive
            // null.
            return TypeHasIssue(element as ITypeElement);
        }

        #endregion

        protected virtual bool TypeIsAppropriate(ITypeElement type)
        {
            return true;
        }
        protected virtual bool TypeHasIssue(ITypeElement type)
        {
            return false;
        }
    }
}
