/*
 * Handles OLE command execution and status queries for the command groups it recognises; IHasOrder
 * gives each listener an order.
 */
using System;
using DevExpress.CodeRush.Platform;
using Microsoft.VisualStudio.OLE.Interop;

namespace DevExpress.CodeRush.VisualStudio
{
    public interface IOleCommandListener : IHasOrder
    {
        bool IsKnownCmdGroup(Guid cmdGroupGuid);
        bool Execute(Guid cmdGroup, uint cmdID, uint cmdexecopt, ref object varIn, ref object varOut);
        bool QueryStatus(Guid cmdGroup, uint cmdsCount, OLECMD[] prgCmds, IntPtr pCmdText, out int result);
    }
}
