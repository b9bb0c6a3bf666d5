/*
 * Flags an extension method whose first parameter has a pointer type.
 */
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    public class ExtensionMethodCannotHavePointerParameterSearcher : BaseExtensionMethodsCodeIssueSearcher
    {
        protected override bool MethodHasIssue(IMethodElement method)
        {
            IParameterElementCollection parameters = method.Parameters;
            // A null or empty parameter list is not reported.
            if (parameters == null || parameters.Count == 0)
                return false;
            ITypeReferenceExpression type = parameters[0].Type;
            // A first parameter with no type reference is not reported.
            if (type == null)
                return false;
            return type.IsPointerType;
        }

        protected override string IssueMessage
        {
            get { return "Extension method cannot have a pointer parameter used with 'this' modifier"; }
        }
    }
}
