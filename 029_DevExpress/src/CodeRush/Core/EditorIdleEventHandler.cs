/*
 * Declares a callback that receives the editor-idle arguments.
 */
namespace DevExpress.CodeRush.Core {
	#region EditorIdleEventHandler Event Arguments
	public delegate void EditorIdleEventHandler(EditorIdleEventArgs ea);
	#endregion
}
