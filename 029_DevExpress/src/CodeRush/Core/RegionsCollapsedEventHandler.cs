/*
 * Handler for the regions-collapsed event, taking its RegionsCollapsedEventArgs.
 */
namespace DevExpress.CodeRush.Core {
	public delegate void RegionsCollapsedEventHandler(RegionsCollapsedEventArgs ea);
}
