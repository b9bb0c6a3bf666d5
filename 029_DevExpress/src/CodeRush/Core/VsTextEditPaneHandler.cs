/*
 * Handler given the window handle (HWND) of a text edit pane.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Win32;

namespace DevExpress.CodeRush.Core {
  public delegate void VsTextEditPaneHandler(HWND handle);
}
