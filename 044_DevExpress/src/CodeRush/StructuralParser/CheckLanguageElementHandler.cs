/*
 * Declares a delegate that answers true or false for one LanguageElement.
 */
namespace DevExpress.CodeRush.StructuralParser {
	public delegate bool CheckLanguageElementHandler(LanguageElement element);
}
