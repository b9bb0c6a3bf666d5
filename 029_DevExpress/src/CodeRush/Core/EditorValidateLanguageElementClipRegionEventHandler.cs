/*
 * Declares a callback that receives the arguments for validating a language element's clip region.
 */
namespace DevExpress.CodeRush.Core {
	#region EditorValidateLanguageElementClipRegionEventHandler Event Arguments
	public delegate void EditorValidateLanguageElementClipRegionEventHandler(EditorValidateLanguageElementClipRegionEventArgs ea);
	#endregion
}
