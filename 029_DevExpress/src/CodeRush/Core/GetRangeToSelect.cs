/*
 * Declares an event handler that takes a sender and GetRangeToSelectEventArgs.
 */
#pragma warning disable 1591
namespace DevExpress.CodeRush.Core {
	public delegate void GetRangeToSelectEventHandler(object sender, GetRangeToSelectEventArgs ea);
}
#pragma warning restore 1591
