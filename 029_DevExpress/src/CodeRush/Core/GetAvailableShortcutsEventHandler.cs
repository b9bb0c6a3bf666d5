/*
 * Declares a callback that receives the available-shortcuts arguments.
 */
namespace DevExpress.CodeRush.Core {
	#region GetAvailableShortcutsEventHandler Event Arguments
	public delegate void GetAvailableShortcutsEventHandler(GetAvailableShortcutsEventArgs ea);
	#endregion
}
