/*
 * Selects every type element and keeps only those that declare a primary ancestor. It does not
 * override ElementHasIssue. ResolvePrimaryAncestor gives derived classes the resolved ancestor
 * type to inspect.
 */
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    public abstract class BaseTypeInheritorCodeIssueSearcher : BaseEnumerableCodeIssueSearcher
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
                return (false);                     // === EARLY EXIT ===

            return (type.PrimaryAncestor != null);
        }

        #endregion
        #region Protected members

        /// <summary>
        /// Resolves the primary ancestor reference through the source tree resolver and returns it
        /// only when it resolves to a type element; returns null for a null type or a type with no
        /// ancestor.
        /// </summary>
        protected ITypeElement ResolvePrimaryAncestor(ITypeElement type)
        {
            if (type == null)
                return null;

            ITypeReferenceExpression ancestor = type.PrimaryAncestor;
            if (ancestor == null)
                return null;

            ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
            return ancestor.Resolve(resolver) as ITypeElement;
        }

        #endregion
    }
}
