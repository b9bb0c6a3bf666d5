/*
 * Declares a callback that receives the editor arguments.
 */
namespace DevExpress.CodeRush.Core {
	#region EditorEventHandler Event Arguments
	public delegate void EditorEventHandler(EditorEventArgs ea);
	#endregion
}
