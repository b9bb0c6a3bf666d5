/*
 * Flags each this/Me reference whose enclosing member is static. It supplies a
 * ThisReferenceExpression filter, a type check, the static test and the message through the
 * BaseEnumerableCodeIssueSearcher overrides.
 */
using DevExpress.CodeRush;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;

namespace CR_CodeIssueUI
{
    public class ThisKeywordIsNotValidInAStaticMemberSearcher : BaseEnumerableCodeIssueSearcher
    {
        protected override ElementTypeFilter GetElementTypeFilter()
        {
            return new ElementTypeFilter(LanguageElementType.ThisReferenceExpression);
        }

        protected override bool ElementIsAppropriate(IElement element)
        {
            return element is IThisReferenceExpression;
        }

        protected override bool ElementHasIssue(ScopeResolveResult resolveResult, IElement element)
        {
            // if the member is a default property  (this[] within a property), the property itselfis not really static
            IMemberElement parent = element.ParentMember;
            if (parent != null && parent.ParentMember is IPropertyElement)
                parent = parent.ParentMember;

            // A reference with no enclosing member is never reported.
            return parent != null && parent.IsStatic;
        }

        protected override string IssueMessage
        {
            get { return "Keyword this/Me is not valid in a static member"; }
        }
    }
}
