using DevExpress.CodeRush.StructuralParser;

namespace Refactor_Delegates
{
    public partial class ConvertToAnonymousMethodPlugIn
    {
        /// <summary>
        /// The type of the parameter that receives the lambda, where the lambda is an argument of
        /// a method call whose declaration resolves; null elsewhere. A call of an extension method
        /// on its first argument's value passes that value before the written arguments.
        /// </summary>
        TypeReferenceExpression GetDelegateTypeFromMethodCall(LambdaExpression lambda)
        {
            LanguageElement call = lambda.Parent;
            if (!(call is MethodCall) && !(call is MethodCallExpression))
                return null;
            IMethodElement method = call.GetDeclaration() as IMethodElement;
            if (method == null || method.Parameters == null)
                return null;
            ExpressionCollection arguments = ((IHasArguments)call).Arguments;
            int index = arguments.IndexOf(lambda);
            if (index < 0)
                return null;
            if (method.IsExtensionMethod() && arguments.Count < method.Parameters.Count)
                index++;
            if (index >= method.Parameters.Count)
                return null;
            IParameterElement parameter = method.Parameters[index];
            if (parameter == null || parameter.Type == null)
                return null;
            return parameter.Type.ToLanguageElement() as TypeReferenceExpression;
        }

        /// <summary>The delegate the lambda stands for: the declaration its delegate type resolves to.</summary>
        IDelegateElement GetDelegateDeclaration(LambdaExpression lambda)
        {
            TypeReferenceExpression delegateType = GetDelegateType(lambda);
            if (delegateType == null)
                return null;
            return delegateType.Resolve(Resolver) as IDelegateElement;
        }
    }
}
