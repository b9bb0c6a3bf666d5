/*
 * Declares an event handler that takes a sender and GetSmartTagContentProvidersEventArgs.
 */
#pragma warning disable 1591
namespace DevExpress.CodeRush.Core {
	public delegate void GetSmartTagContentProvidersEventHanldler(object sender, GetSmartTagContentProvidersEventArgs ea);
}
#pragma warning restore 1591
