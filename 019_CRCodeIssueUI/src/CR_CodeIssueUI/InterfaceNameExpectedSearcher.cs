using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    /// <summary>
    /// Flags types that name a class or struct where only an interface may stand.
    /// </summary>
    public class InterfaceNameExpectedSearcher : BaseTypeInheritorCodeIssueSearcher
    {
        protected override bool ElementHasIssue(ScopeResolveResult resolveResult, IElement element)
        {
            ITypeElement type = (ITypeElement)element;
            // A class names its base class first; every other ancestor, and every ancestor of an
            // interface or a struct, must be an interface.
            if (type.ElementType != LanguageElementType.Class && IsNotInterface(type.PrimaryAncestor))
                return true;
            foreach (ITypeReferenceExpression ancestor in type.SecondaryAncestors)
                if (IsNotInterface(ancestor))
                    return true;
            return false;
        }

        /// <summary>
        /// Every type, also one with implemented interfaces but no base class (Visual Basic's Implements alone).
        /// </summary>
        protected override bool ElementIsAppropriate(IElement element)
        {
            return element is ITypeElement;
        }

        /// <summary>
        /// An ancestor that does not resolve is left to the undeclared element check.
        /// </summary>
        static bool IsNotInterface(ITypeReferenceExpression ancestor)
        {
            ITypeElement declaration = ancestor == null ? null : ancestor.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
            return declaration != null && declaration.ElementType != LanguageElementType.Interface;
        }

        protected override string IssueMessage
        {
            get { return "Interface expected"; }
        }
    }
}
