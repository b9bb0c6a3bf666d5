/*
 * Declares a callback that returns a caret location, given the text to the left and right and the
 * active element.
 */
namespace DevExpress.CodeRush.Core {
	#region GetCaretLocationEventHandler Event Arguments
	public delegate CaretLocation GetCaretLocationEventHandler(string leftText, string rightText, DevExpress.CodeRush.StructuralParser.LanguageElement activeElement);
	#endregion
}
