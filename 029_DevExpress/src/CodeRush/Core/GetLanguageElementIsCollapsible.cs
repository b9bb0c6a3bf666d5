/*
 * Declares a handler that answers true or false for a LanguageElement's collapsibility.
 */
using DevExpress.CodeRush.StructuralParser;

#pragma warning disable 1591
namespace DevExpress.CodeRush.Core {
	public delegate bool GetLanguageElementIsCollapsibleEventHandler(LanguageElement element);
}
#pragma warning restore 1591
