/*
 * Declares a callback that receives the character-typing arguments.
 */
namespace DevExpress.CodeRush.Core {
	#region EditorCharacterTypingEventHandler Event Arguments
	public delegate void EditorCharacterTypingEventHandler(EditorCharacterTypingEventArgs ea);
	#endregion
}
