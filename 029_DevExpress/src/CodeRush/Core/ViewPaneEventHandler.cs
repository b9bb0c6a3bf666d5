/*
 * Handler for events carrying ViewPaneEventArgs.
 */
using DevExpress.CodeRush.Core;

namespace DevExpress.CodeRush.Core {
	public delegate void ViewPaneEventHandler(ViewPaneEventArgs ea);
}
