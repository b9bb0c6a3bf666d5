/*
 * Declares an event handler that takes a sender and GetSmartTagItemColorsEventArgs.
 */
#pragma warning disable 1591
namespace DevExpress.CodeRush.Core {
	public delegate void GetSmartTagItemColorsEventHandler(object sender, GetSmartTagItemColorsEventArgs ea);
}
#pragma warning restore 1591
