/*
 * Declares a callback that receives the set-cursor arguments.
 */
namespace DevExpress.CodeRush.Core {
	#region EditorSetCursorEventHandler Event Arguments
	public delegate void EditorSetCursorEventHandler(EditorSetCursorEventArgs ea);
	#endregion
}
