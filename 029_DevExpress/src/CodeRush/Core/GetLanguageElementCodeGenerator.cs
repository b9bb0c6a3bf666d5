/*
 * The handler may supply or replace, by reference, the code generator used for a given
 * LanguageElement.
 */
using DevExpress.CodeRush.StructuralParser;

#pragma warning disable 1591
namespace DevExpress.CodeRush.Core {
	public delegate void GetLanguageElementCodeGeneratorEventHandler(LanguageElement element, ref LanguageElementCodeGenBase generator);
}
#pragma warning restore 1591
