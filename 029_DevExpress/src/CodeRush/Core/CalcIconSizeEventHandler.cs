/*
 * Declares a callback, given a sender and arguments, for calculating an icon's size.
 */
namespace DevExpress.CodeRush.Core {
	#region CalcIconSizeEventHandler Event Arguments
	public delegate void CalcIconSizeEventHandler(object sender, CalcIconSizeEventArgs ea);
	#endregion
}
