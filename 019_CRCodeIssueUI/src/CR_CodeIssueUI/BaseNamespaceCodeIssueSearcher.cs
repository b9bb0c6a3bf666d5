/*
 * Narrows the enumerable searcher to namespace elements. ElementIsAppropriate turns away anything
 * that is not an INamespaceElement and otherwise asks NamespaceIsAppropriate, and ElementHasIssue
 * hands the cast element to NamespaceHasIssue. By default every namespace qualifies and none has
 * an issue.
 */
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    public abstract class BaseNamespaceCodeIssueSearcher : BaseEnumerableCodeIssueSearcher
    {
        protected override ElementTypeFilter GetElementTypeFilter()
        {
            return new ElementTypeFilter(LanguageElementType.Namespace);
        }

        #region Internal members used by derivatives

        protected override bool ElementIsAppropriate(IElement element)
        {
            var nsp = element as INamespaceElement;
            if (nsp == null)
                return false;                    // === EARLY EXIT HERE ===

            return NamespaceIsAppropriate(nsp);
        }
        protected override bool ElementHasIssue(ScopeResolveResult resolveResult, IElement element)
        {
            // A non-namespace element reaches NamespaceHasIssue as null because of the as-cast.
            return NamespaceHasIssue(element as INamespaceElement);
        }

        #endregion


        protected virtual bool NamespaceIsAppropriate(INamespaceElement nsp)
        {
            return true;
        }
        protected virtual bool NamespaceHasIssue(INamespaceElement nsp)
        {
            return false;
        }
    }
}
