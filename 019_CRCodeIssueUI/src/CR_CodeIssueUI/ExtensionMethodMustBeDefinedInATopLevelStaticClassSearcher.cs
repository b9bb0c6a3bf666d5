/*
 * Flags an extension method declared inside a nested type.
 */
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    public class ExtensionMethodMustBeDefinedInATopLevelStaticClassSearcher : BaseExtensionMethodsCodeIssueSearcher
    {
        protected override bool MethodHasIssue(IMethodElement method)
        {
            ITypeElement parentType = method.ParentType;
            // A method with no parent type is not reported.
            return parentType != null && parentType.IsNestedType;
        }

        protected override string IssueMessage
        {
            get { return "Extension method must be defined in a top level static class"; }
        }
    }
}
