/*
 * Declares a handler that returns a TokenCollection for a given string.
 */
using DevExpress.CodeRush.StructuralParser;

#pragma warning disable 1591
namespace DevExpress.CodeRush.Core {
	public delegate TokenCollection GetTokensEventHandler(string text);
}
#pragma warning restore 1591
