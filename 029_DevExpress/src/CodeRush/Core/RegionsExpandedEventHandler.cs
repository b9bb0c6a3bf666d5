/*
 * Handler for the regions-expanded event, taking its RegionsExpandedEventArgs.
 */
namespace DevExpress.CodeRush.Core {
	public delegate void RegionsExpandedEventHandler(RegionsExpandedEventArgs ea);
}
