/*
 * Declares a callback taking one accessible object, hidden from editor completion lists.
 */
using System.ComponentModel;

namespace DevExpress.CodeRush.Core {
	#region AccessibleEventHandler Event Arguments
	[EditorBrowsable(EditorBrowsableState.Never)]
	public delegate void AccessibleEventHandler(DevExpress.CodeRush.Win32.Interfaces.IAccessible @object);
	#endregion
}
