/*
 * Declares a handler that turns a PrimitiveExpression into a returned Expression.
 */
using DevExpress.CodeRush.StructuralParser;

#pragma warning disable 1591
namespace DevExpress.CodeRush.Core {
	public delegate Expression GetDefaultValueExpressionHandler(PrimitiveExpression primitive);
}
#pragma warning restore 1591
