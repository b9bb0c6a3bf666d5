/*
 * Declares a callback that receives the clip-region validation arguments.
 */
namespace DevExpress.CodeRush.Core {
	#region EditorValidateClipRegionEventHandler Event Arguments
	public delegate void EditorValidateClipRegionEventHandler(EditorValidateClipRegionEventArgs ea);
	#endregion
}
