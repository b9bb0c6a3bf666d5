using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    /// <summary>
    /// Flags constructors declared in interfaces.
    /// </summary>
    public class InterfaceCannotContainConstructorsSearcher : BaseMethodsCodeIssueSearcher
    {
        protected override bool MethodIsAppropriate(IMethodElement method)
        {
            return method.IsConstructor && method.ParentType != null;
        }
        protected override bool MethodHasIssue(IMethodElement method)
        {
            return method.ParentType.ElementType == LanguageElementType.Interface;
        }

        protected override string IssueMessage
        {
            get { return "Interface cannot contain constructors"; }
        }
    }
}
