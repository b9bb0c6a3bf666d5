using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    /// <summary>
    /// Flags types that name System.ValueType as their base class.
    /// </summary>
    public class CannotInheritFromSpecialValueTypeClassSearcher : BaseTypeInheritorCodeIssueSearcher
    {
        protected override bool ElementHasIssue(ScopeResolveResult resolveResult, IElement element)
        {
            ITypeReferenceExpression ancestor = ((ITypeElement)element).PrimaryAncestor;
            return ancestor.Name == "System.ValueType" || ancestor.Is(ParserServices.SourceTreeResolver, "System.ValueType");
        }

        protected override string IssueMessage
        {
            get { return "Cannot inherit from special class '\''System.ValueType'\''"; }
        }
    }
}
