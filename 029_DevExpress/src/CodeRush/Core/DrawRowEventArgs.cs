/*
 * Declares a callback, given a sender and arguments, that draws a row.
 */
namespace DevExpress.CodeRush.Core {
	#region DrawRowEventHandler Event Arguments
	public delegate void DrawRowEventHandler(object sender, DrawRowEventArgs ea);
	#endregion
}
