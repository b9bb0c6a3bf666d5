/*
 * Declares a callback that receives the editor mouse arguments.
 */
namespace DevExpress.CodeRush.Core {
	#region EditorMouseEventHandler Event Arguments
	public delegate void EditorMouseEventHandler(EditorMouseEventArgs ea);
	#endregion
}
