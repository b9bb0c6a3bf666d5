/*
 * Handler for events carrying ViewPaneAvailabilityEventArgs.
 */
using DevExpress.CodeRush.Core;

namespace DevExpress.CodeRush.Core {
	public delegate void ViewPaneAvailabilityEventHandler(ViewPaneAvailabilityEventArgs ea);
}
