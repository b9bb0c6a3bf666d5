/*
 * Declares a callback that receives the clipboard-changed arguments.
 */
namespace DevExpress.CodeRush.Core {
	#region ClipboardChangedEventHandler Event Arguments
	public delegate void ClipboardChangedEventHandler(ClipboardChangedEventArgs ea);
	#endregion
}
