/*
 * Delegate in the standard sender-plus-arguments event shape, taking
 * GetEditorContextMenuItemsEventArgs.
 */
namespace CR_SpellChecker
{
	public delegate void GetEditorContextMenuItemsEventHandler(object sender, GetEditorContextMenuItemsEventArgs ea);

}
