/*
 * Declares a callback that receives the character-cancelled arguments.
 */
namespace DevExpress.CodeRush.Core {
	#region EditorCharacterCancelledEventHandler Event Arguments
	public delegate void EditorCharacterCancelledEventHandler(EditorCharacterCancelledEventArgs ea);
	#endregion
}
