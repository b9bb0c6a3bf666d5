/*
 * Reports array creation expressions whose element type resolves to a static type declaration,
 * such as new Helpers[3] when Helpers is a static class.
 */
using System;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    public class ArrayElementsCannotBeOfStaticTypeSearcher : BaseEnumerableCodeIssueSearcher
    {
        protected override ElementTypeFilter GetElementTypeFilter()
        {
            return new ElementTypeFilter(LanguageElementType.ArrayCreateExpression);
        }

        protected override bool ElementIsAppropriate(IElement element)
        {
            return (element is IArrayCreateExpression);
        }

        protected override bool ElementHasIssue(ScopeResolveResult resolveResult, IElement element)
        {
            ITypeReferenceExpression baseType = ((IArrayCreateExpression)element).BaseType;
            if (baseType == null)
                return false;

            // GetDeclaration(false) resolves the element type; when no declaration is found, or it
            // is not a type element, the cast gives null and nothing is reported.
            ITypeElement typeDeclaration = baseType.GetDeclaration(false) as ITypeElement;
            return (typeDeclaration != null && typeDeclaration.IsStatic);
        }

        protected override string IssueMessage
        {
            get { return "Array elements cannot be of static type"; }
        }
    }
}
