/*
 * The handler may replace the TypeReferenceExpression it receives by reference.
 */
#pragma warning disable 1591
namespace DevExpress.CodeRush.Core {
	public delegate void GetObjectTypeReferenceExpressionEventHandler(ref StructuralParser.TypeReferenceExpression expr);
}
#pragma warning restore 1591
