/*
 * Command routing binding in which each method returns its HRESULT as an int. QueryStatus reports
 * the state of a batch of commands in a group, and Exec runs one command.
 */
namespace DevExpress.CodeRush.Interop.OLE
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("b722bccb-4e68-101b-a2bc-00aa00404770"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IOleCommandTarget
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int QueryStatus([In] ref Guid pguidCmdGroup, [In] uint cCmds, [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex=1)] OLECMD[] prgCmds, [In, Out, ComAliasName("OLECMDTEXT")] IntPtr pCmdText);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Exec([In] ref Guid pguidCmdGroup, [In] uint nCmdID, [In] OLECMDEXECOPT nCmdexecopt, [In] IntPtr pvaIn, [In] IntPtr pvaOut);
    }
}
