/*
 * Delegate taking a lambda and a delegate element, returning a lambda.
 */
namespace DevExpress.CodeRush.StructuralParser {
  delegate IAnonymousMethodExpression LambdaActivator(IAnonymousMethodExpression lambda, IDelegateElement delegateElement);
}
