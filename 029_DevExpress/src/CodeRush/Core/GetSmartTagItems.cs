/*
 * Declares an event handler that takes a sender and GetSmartTagItemsEventArgs.
 */
#pragma warning disable 1591
namespace DevExpress.CodeRush.Core {
	public delegate void GetSmartTagItemsEventHandler(object sender, GetSmartTagItemsEventArgs ea);
}
#pragma warning restore 1591
