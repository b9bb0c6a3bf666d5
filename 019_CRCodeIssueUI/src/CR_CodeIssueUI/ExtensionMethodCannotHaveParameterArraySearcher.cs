/*
 * Flags an extension method whose first parameter, the one that carries this, is a params array.
 */
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    public class ExtensionMethodCannotHaveParameterArraySearcher : BaseExtensionMethodsCodeIssueSearcher
    {
        protected override bool MethodHasIssue(IMethodElement method)
        {
            IParameterElementCollection parameters = method.Parameters;
            // A null or empty parameter list has no this parameter to test, so it is not reported.
            if (parameters == null || parameters.Count == 0)
                return false;
            return parameters[0].IsParamArray;
        }

        protected override string IssueMessage
        {
            get { return "Extension method cannot have a parameter array used with 'this' modifier"; }
        }
    }
}
