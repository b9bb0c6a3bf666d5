/*
 * Handler for events carrying ViewPaneShowingEventArgs.
 */
using DevExpress.CodeRush.Core;

namespace DevExpress.CodeRush.Core {
	public delegate void ViewPaneShowingEventHandler(ViewPaneShowingEventArgs ea);
}
