/*
 * Flags a constructor that has no body, through overrides of BaseMethodsCodeIssueSearcher.
 */
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    public class ConstructorMustDeclareABodySearcher : BaseMethodsCodeIssueSearcher
    {
        protected override bool MethodIsAppropriate(IMethodElement method)
        {
            return method.IsConstructor;
        }

        protected override bool MethodHasIssue(IMethodElement method)
        {
            // Extern constructors are exempt, because an extern declaration has no body in C#.
            return !method.HasDelimitedBlock && !method.IsExtern;
        }

        protected override string IssueMessage
        {
            get { return "Constructor must declare a body"; }
        }
    }
}
