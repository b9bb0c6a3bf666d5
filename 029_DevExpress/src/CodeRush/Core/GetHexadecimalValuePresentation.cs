/*
 * Declares a handler that returns the text shown for a single byte value.
 */
#pragma warning disable 1591
namespace DevExpress.CodeRush.Core {
	public delegate string GetHexadecimalValuePresentationEventHandler(byte color);
}
#pragma warning restore 1591
