/*
 * Callback given an identifier by reference, so it can replace it in place.
 */
namespace DevExpress.CodeRush.Core {
	public delegate void RemoveKeywordEscapeCharactersFromIdentifierEventHandler(ref string identifier);
}
