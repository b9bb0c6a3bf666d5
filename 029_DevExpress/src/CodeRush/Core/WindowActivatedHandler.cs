/*
 * Handler given the window gaining focus, then the one losing it.
 */
using EnvDTE;
using EnvDTE80;

namespace DevExpress.CodeRush.Core {
	public delegate void WindowActivatedHandler(Window gotFocusWindow, Window lostFocusWindow);
}
