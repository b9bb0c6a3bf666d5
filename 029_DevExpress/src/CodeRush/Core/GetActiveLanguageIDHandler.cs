/*
 * Declares a callback that returns a language ID, given an element and a caret point.
 */
namespace DevExpress.CodeRush.Core {
	#region GetActiveLanguageIDHandler
	public delegate string GetActiveLanguageIDHandler(DevExpress.CodeRush.StructuralParser.IElement element, DevExpress.CodeRush.StructuralParser.SourcePoint caret);
	#endregion
}
