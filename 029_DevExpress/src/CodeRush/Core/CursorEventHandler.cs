/*
 * Declares a callback that receives the cursor arguments.
 */
namespace DevExpress.CodeRush.Core {
	#region CursorEventHandler Event Arguments
	public delegate void CursorEventHandler(CursorEventArgs ea);
	#endregion
}
