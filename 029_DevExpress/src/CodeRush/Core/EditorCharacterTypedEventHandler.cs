/*
 * Declares a callback that receives the character-typed arguments.
 */
namespace DevExpress.CodeRush.Core {
	#region EditorCharacterTypedEventHandler Event Arguments
	public delegate void EditorCharacterTypedEventHandler(EditorCharacterTypedEventArgs ea);
	#endregion
}
