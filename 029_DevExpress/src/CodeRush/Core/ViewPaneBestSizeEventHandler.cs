/*
 * Handler for events carrying ViewPaneBestSizeEventArgs.
 */
using DevExpress.CodeRush.Core;

namespace DevExpress.CodeRush.Core {
	public delegate void ViewPaneBestSizeEventHandler(ViewPaneBestSizeEventArgs ea);
}
