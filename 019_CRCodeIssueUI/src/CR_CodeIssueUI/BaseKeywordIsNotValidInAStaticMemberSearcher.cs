/*
 * Reports base references that appear inside a static member, judged by the staticness of the
 * element's enclosing member.
 */
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    public class BaseKeywordIsNotValidInAStaticMemberSearcher : BaseEnumerableCodeIssueSearcher
    {
        protected override ElementTypeFilter GetElementTypeFilter()
        {
            return new ElementTypeFilter(LanguageElementType.BaseReferenceExpression);
        }

        protected override bool ElementIsAppropriate(IElement element)
        {
            return (element is IBaseReferenceExpression);
        }

        protected override bool ElementHasIssue(ScopeResolveResult resolveResult, IElement element)
        {
            IMemberElement parentMember = element.ParentMember;

            // Code in a property accessor has the accessor as its member, so the check moves up to
            // the property; base inside the getter of a static property is then reported through
            // the property's IsStatic.
            if (parentMember != null && parentMember.ParentMember is IPropertyElement)
                parentMember = parentMember.ParentMember;

            return (parentMember != null && parentMember.IsStatic);
        }

        protected override string IssueMessage
        {
            get { return @"Keyword ""base"" is not valid in a static member"; }
        }
    }
}
