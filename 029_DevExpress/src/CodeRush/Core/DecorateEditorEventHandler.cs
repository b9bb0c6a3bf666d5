/*
 * Declares a callback, given a sender and arguments, that decorates the editor.
 */
namespace DevExpress.CodeRush.Core {
	#region DecorateEditorEventHandler Event Arguments
	public delegate void DecorateEditorEventHandler(object sender, DecorateEditorEventArgs args);
	#endregion
}
