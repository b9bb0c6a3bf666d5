/*
 * Declares a callback that receives the editor-mapping-changed arguments.
 */
namespace DevExpress.CodeRush.Core {
	#region EditorMappingChangedEventHandler Event Arguments
	public delegate void EditorMappingChangedEventHandler(EditorMappingChangedEventArgs ea);
	#endregion
}
