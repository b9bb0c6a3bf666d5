using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    /// <summary>
    /// Flags generic classes that derive from System.Attribute.
    /// </summary>
    public class GenericTypeCannotDeriveFromAttributeSearcher : BaseTypeInheritorCodeIssueSearcher
    {
        protected override bool ElementHasIssue(ScopeResolveResult resolveResult, IElement element)
        {
            ITypeElement type = (ITypeElement)element;
            if (!type.IsGeneric)
                return false;
            ITypeElement ancestor = ResolvePrimaryAncestor(type);
            return ancestor != null && (ancestor.Is("System.Attribute") || ancestor.DescendsFrom("System.Attribute"));
        }

        protected override string IssueMessage
        {
            get { return "Generic class cannot derive from Attribute"; }
        }
    }
}
