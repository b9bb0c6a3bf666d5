/*
 * Declares a callback, given a sender and arguments, for calculating a row's size.
 */
namespace DevExpress.CodeRush.Core {
	#region CalcRowSizeEventHandler Event Arguments
	public delegate void CalcRowSizeEventHandler(object sender, CalcRowSizeEventArgs ea);
	#endregion
}
