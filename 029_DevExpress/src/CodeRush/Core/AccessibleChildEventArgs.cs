/*
 * Declares a callback taking an accessible parent and one of its children, hidden from editor
 * completion lists.
 */
using System.ComponentModel;

namespace DevExpress.CodeRush.Core {
	#region AccessibleChildEventHandler Event Arguments
	[EditorBrowsable(EditorBrowsableState.Never)]
	public delegate void AccessibleChildEventHandler(DevExpress.CodeRush.Win32.Interfaces.IAccessible parent, DevExpress.CodeRush.Win32.Interfaces.IAccessible child);
	#endregion
}
