/*
 * Declares a parameterless handler that returns the sealed keyword text.
 */
#pragma warning disable 1591
namespace DevExpress.CodeRush.Core {
	public delegate string GetSealedKeywordEventHandler();
}
#pragma warning restore 1591
