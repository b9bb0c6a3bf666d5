/*
 * Service contract for showing tool window panes by instance, by type, or by type with an id and
 * create flag. It also finds a window frame by type or GUID.
 */
using System;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace DevExpress.CodeRush.VisualStudio.ToolWindows
{
    public interface IPackageToolWindowService
    {
        TToolWindowType ShowToolWindow<TToolWindowType>(TToolWindowType toolWindow) where TToolWindowType : ToolWindowPane;
        ToolWindowPane ShowToolWindow(Type type);
        ToolWindowPane ShowToolWindow(Type type, int id, bool create);
        IVsWindowFrame FindToolWindowFrame(Type type);
        IVsWindowFrame FindToolWindowFrame(Guid guid);
    }
}
