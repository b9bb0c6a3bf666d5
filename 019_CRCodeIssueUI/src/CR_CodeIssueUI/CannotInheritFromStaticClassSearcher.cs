using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    /// <summary>
    /// Flags types whose base class is static.
    /// </summary>
    public class CannotInheritFromStaticClassSearcher : BaseTypeInheritorCodeIssueSearcher
    {
        protected override bool ElementHasIssue(ScopeResolveResult resolveResult, IElement element)
        {
            ITypeElement ancestor = ResolvePrimaryAncestor(element as ITypeElement);
            return ancestor != null && ancestor.IsStatic;
        }

        protected override string IssueMessage
        {
            get { return "Cannot inherit from static class"; }
        }
    }
}
