/*
 * The handler may replace, by reference, the null reference Expression it receives.
 */
#pragma warning disable 1591
namespace DevExpress.CodeRush.Core {
	public delegate void GetNullReferenceExpressionEventHandler(ref StructuralParser.Expression expr);
}
#pragma warning restore 1591
