/*
 * Narrows the enumerable searcher to property elements. The filter selects
 * LanguageElementType.Property, ElementIsAppropriate turns away anything that is not an
 * IPropertyElement and otherwise asks PropertyIsAppropriate, and ElementHasIssue forwards to
 * PropertyHasIssue. Derived classes override the two virtual hooks; by default every property
 * qualifies and none has an issue.
 */
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    public abstract class BasePropertiesCodeIssueSearcher : BaseEnumerableCodeIssueSearcher
    {
        protected override ElementTypeFilter GetElementTypeFilter()
        {
            return new ElementTypeFilter(LanguageElementType.Property);
        }

        #region Internal members used by derivatives

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected override bool ElementIsAppropriate(IElement element)
        {
            var property = element as IPropertyElement;
            if (property == null)
                return false;                    // === EARLY EXIT HERE ===

            return PropertyIsAppropriate(property);
        }
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected override bool ElementHasIssue(ScopeResolveResult resolveResult, IElement element)
        {
            // The as-cast gives null for a non-property element, so PropertyHasIssue overrides may
            // see a null argument if called with one.
            return PropertyHasIssue(element as IPropertyElement);
        }

        #endregion

        protected virtual bool PropertyIsAppropriate(IPropertyElement property)
        {
            return true;
        }
        protected virtual bool PropertyHasIssue(IPropertyElement property)
        {
            return false;
        }
    }
}
