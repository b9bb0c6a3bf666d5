/*
 * Offers to drop explicit parameter types from a lambda such as "(int x) => x + 1". The lambda
 * needs at least one parameter, no ref or out parameter, and at least one parameter that is not
 * implicitly typed, and TypeInferenceHelper must report that the explicit types are not needed.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace FensaRia
{
    public class RemoveRedundantTypeSpecificationHelper : ContentAvailabilityHelperBase
    {
        public override bool IsAvailable(ScopeResolveResult resolveResult, IElement element)
        {
            ILambdaExpression lambda = element as ILambdaExpression;
            if (lambda == null)
                return false;

            if (lambda.Parameters.Count == 0)
                return false;

            bool explicitlyTyped = false;
            foreach (IParameterElement parameter in lambda.Parameters)
            {
                ArgumentDirection direction = parameter.Direction;
                if (direction == ArgumentDirection.Out || direction == ArgumentDirection.Ref)
                    return false;
                if (!(parameter is ILambdaImplicitlyTypedParam))
                    explicitlyTyped = true;
            }

            return (explicitlyTyped && !TypeInferenceHelper.ImplicitlyTypedLambdaExpressionIsNecessary(lambda));
        }
    }
}
