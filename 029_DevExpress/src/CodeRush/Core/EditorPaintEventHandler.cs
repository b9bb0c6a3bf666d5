/*
 * Declares a callback that receives the editor paint arguments.
 */
namespace DevExpress.CodeRush.Core {
	#region EditorPaintEventHandler Event Arguments
	public delegate void EditorPaintEventHandler(EditorPaintEventArgs ea);
	#endregion
}
