using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    /// <summary>
    /// Flags types whose base class is sealed.
    /// </summary>
    public class CannotInheritFromSealedTypeSearcher : BaseTypeInheritorCodeIssueSearcher
    {
        protected override bool ElementHasIssue(ScopeResolveResult resolveResult, IElement element)
        {
            ITypeElement ancestor = ResolvePrimaryAncestor(element as ITypeElement);
            // Only a class inherits through its primary ancestor; a sealed class there is an error.
            return ancestor != null && ancestor.ElementType == LanguageElementType.Class && ancestor.IsSealed && !ancestor.IsStatic;
        }

        protected override string IssueMessage
        {
            get { return "Cannot inherit from sealed type"; }
        }
    }
}
