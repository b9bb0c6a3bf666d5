/*
 * Declares a callback, given a sender and arguments, that draws an icon.
 */
namespace DevExpress.CodeRush.Core {
	#region DrawIconEventHandler Event Arguments
	public delegate void DrawIconEventHandler(object sender, DrawIconEventArgs ea);
	#endregion
}
