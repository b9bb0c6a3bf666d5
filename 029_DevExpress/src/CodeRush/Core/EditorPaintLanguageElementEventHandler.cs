/*
 * Declares a callback that receives the arguments for painting a language element.
 */
namespace DevExpress.CodeRush.Core {
	#region EditorPaintLanguageElementEventHandler Event Arguments
	public delegate void EditorPaintLanguageElementEventHandler(EditorPaintLanguageElementEventArgs ea);
	#endregion
}
