/*
 * Handler given a window with its left, top, width and height.
 */
using EnvDTE;
using EnvDTE80;

namespace DevExpress.CodeRush.Core {
	public delegate void WindowMovedHandler(Window window, int left, int top, int width, int height);
}
