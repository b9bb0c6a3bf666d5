/*
 * Handler for events carrying WindowEventArgs.
 */
using DevExpress.CodeRush.Core;

namespace DevExpress.CodeRush.Core {
	public delegate void WindowEventHandler(WindowEventArgs ea);
}
