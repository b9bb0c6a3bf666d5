/*
 * Declares a handler whose only input is a GetExpressionDisplayValueEventArgs object.
 */
#pragma warning disable 1591
namespace DevExpress.CodeRush.Core {
	public delegate void GetExpressionDisplayValueEventHandler(GetExpressionDisplayValueEventArgs ea);
}
#pragma warning restore 1591
