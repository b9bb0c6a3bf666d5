using DevExpress.CodeRush.StructuralParser;

namespace Refactor_RemoveRedundantElement
{
    public partial class RemoveRedundantTypeSpecificationPlugIn
    {
        /// <summary>
        /// The lambda expression the element is, or the nearest one holding it (its parameters, their types, its
        /// body); null where no lambda holds the element.
        /// </summary>
        LambdaExpression GetActiveLambdaExpression(LanguageElement element)
        {
            for (LanguageElement current = element; current != null; current = current.Parent)
            {
                LambdaExpression lambda = current as LambdaExpression;
                if (lambda != null)
                    return lambda;
                if (current is Member || current is TypeDeclaration)
                    return null;
            }
            return null;
        }
    }
}
