/*
 * Declares a callback that can change, by reference, the start point of an element's code block.
 */
namespace DevExpress.CodeRush.Core {
	#region GetCodeBlockStartEventHandler Event Arguments
	public delegate void GetCodeBlockStartEventHandler(DevExpress.CodeRush.StructuralParser.LanguageElement element, ref DevExpress.CodeRush.StructuralParser.SourcePoint start);
	#endregion
}
