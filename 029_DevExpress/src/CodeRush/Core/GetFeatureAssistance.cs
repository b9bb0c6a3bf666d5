/*
 * Declares an event handler that takes a sender and GetFeatureAssistanceEventArgs.
 */
#pragma warning disable 1591
namespace DevExpress.CodeRush.Core {
	public delegate void GetFeatureAssistanceHandler(object sender, GetFeatureAssistanceEventArgs ea);

}
#pragma warning restore 1591
