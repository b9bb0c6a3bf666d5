using DevExpress.CodeRush.StructuralParser;

namespace Refactor_RemoveRedundantElement
{
    public partial class RemoveRedundantTypeSpecificationPlugIn
    {
        /// <summary>
        /// The lambda expression the element is, or the nearest one holding it (its parameters, their types, its
        /// body), or the one a variable declared at the element is initialized with; null where there is none.
        /// </summary>
        LambdaExpression GetActiveLambdaExpression(LanguageElement element)
        {
            if (element == null)
                return null;
            LambdaExpression lambda = element as LambdaExpression;
            if (lambda == null)
                lambda = element.GetParent(LanguageElementType.LambdaExpression) as LambdaExpression;
            if (lambda == null && element is InitializedVariable)
                lambda = ((InitializedVariable)element).Expression as LambdaExpression;
            return lambda;
        }
    }
}
