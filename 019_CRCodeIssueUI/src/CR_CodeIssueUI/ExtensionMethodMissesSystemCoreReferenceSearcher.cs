/*
 * Supplies a message about a missing System.Core reference through overrides of
 * BaseExtensionMethodsCodeIssueSearcher.
 */
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    public class ExtensionMethodMissesSystemCoreReferenceSearcher : BaseExtensionMethodsCodeIssueSearcher
    {
        protected override bool MethodHasIssue(IMethodElement method)
        {
            IProjectElement project = method.Project;
            return false;
        }

        protected override string IssueMessage
        {
            get { return "Cannot define a new extension method because the compiler required type. Add a reference to System.Core assembly"; }
        }
    }
}
