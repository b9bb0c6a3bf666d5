/*
 * Lets a target claim a command group guid and execute its commands, receiving raw argument
 * pointers.
 */
using System;
using Microsoft.VisualStudio;

namespace DevExpress.CodeRush.VisualStudio.CommandTargets
{
    public interface ICRCommandTarget
    {
        bool IsKnownCmdGroup(Guid cmdGroupGuid);
        bool Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut);
    }
}
