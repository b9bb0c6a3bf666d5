/*
 * Declares a callback that gets an element with its full and short type names and returns a
 * string.
 */
namespace DevExpress.CodeRush.Core {
	#region AddTypeSuffixEventHandler Event Arguments
	public delegate string AddTypeSuffixEventHandler(DevExpress.CodeRush.StructuralParser.LanguageElement element, string fullTypeName, string typeName);
	#endregion
}
