/*
 * Delegate in the standard sender-plus-arguments event shape, taking
 * EditorContextMenuItemClickEventArgs.
 */
namespace CR_SpellChecker
{
	public delegate void EditorContextMenuItemClickEventHandler(object sender, EditorContextMenuItemClickEventArgs ea);

}
