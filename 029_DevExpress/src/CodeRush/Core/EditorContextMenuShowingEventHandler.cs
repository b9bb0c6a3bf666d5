/*
 * Declares a callback that receives the context-menu-showing arguments.
 */
namespace DevExpress.CodeRush.Core {
	#region EditorContextMenuShowingEventHandler Event Arguments
	public delegate void EditorContextMenuShowingEventHandler(EditorContextMenuShowingEventArgs ea);
	#endregion
}
