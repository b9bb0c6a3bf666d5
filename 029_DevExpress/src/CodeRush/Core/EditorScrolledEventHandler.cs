/*
 * Declares a callback that receives the editor-scrolled arguments.
 */
namespace DevExpress.CodeRush.Core {
	#region EditorScrolledEventHandler Event Arguments
	public delegate void EditorScrolledEventHandler(EditorScrolledEventArgs ea);
	#endregion
}
