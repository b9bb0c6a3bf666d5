/*
 * Declares a handler whose only input is a GetExpressionDisplayFormatEventArgs object.
 */
#pragma warning disable 1591
namespace DevExpress.CodeRush.Core {
	public delegate void GetExpressionDisplayFormatEventHandler(GetExpressionDisplayFormatEventArgs ea);
}
#pragma warning restore 1591
