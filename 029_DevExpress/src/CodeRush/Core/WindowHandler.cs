/*
 * Handler given a single DTE window.
 */
using EnvDTE;
using EnvDTE80;

namespace DevExpress.CodeRush.Core {
	public delegate void WindowHandler(Window window);
}
