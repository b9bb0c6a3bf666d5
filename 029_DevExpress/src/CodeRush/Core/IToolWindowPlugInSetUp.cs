/*
 * Internal setup hooks that bind a tool window plug-in to its DTE Window and IVsWindowFrame, clean
 * it up, and set its tab picture.
 */
using EnvDTE;
using Microsoft.VisualStudio.Shell.Interop;
namespace DevExpress.CodeRush.Core {
  interface IToolWindowPlugInSetUp {
    void Initialize(Window window, IVsWindowFrame frame);
    void CleanUp();
    bool SetTabPicture(Window window);
  }
}
