/*
 * Flags an extension method whose parent type is generic or not static.
 */
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    public class ExtensionMethodMustBeDefinedInANonGenericStaticClassSearcher : BaseExtensionMethodsCodeIssueSearcher
    {
        protected override bool MethodHasIssue(IMethodElement method)
        {
            ITypeElement parentType = method.ParentType;
            // A module parent is exempt from both the generic test and the static test.
            if (parentType is IModuleElement)
                return false;
            // A method with no parent type is not reported.
            return parentType != null && (parentType.IsGeneric || !parentType.IsStatic);
        }

        protected override string IssueMessage
        {
            get { return "Extension method must be defined in a non-generic static class"; }
        }
    }
}
