/*
 * Declares the handler signature for events that carry NavigationEventArgs.
 */
namespace DevExpress.CodeRush.Library {
	public delegate void NavigationEventHandler(object sender, NavigationEventArgs ea);
}
