/*
 * Enumerates the source languages and markup formats, with None for no language.
 */
namespace DevExpress.ZenmeRix.StandAlone {
	public enum LanguageID { None, CSharp, Basic, Basic_90, Cpp, CppMe, Html, JavaScript, FSharp, FSharpLight, Xaml, Xml }
}
