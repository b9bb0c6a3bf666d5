/*
 * Declares a COM interface for an object holding an IVsTextLines buffer. Callers can read it,
 * replace it, or lock and unlock it with a bool marshalled as a native BOOL.
 */
using Microsoft.VisualStudio;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace DevExpress.CodeRush.Interop.VSIP
{
    [Guid("76A3B2C0-C743-11d0-A7A6-00A0C9110051"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComVisible(true)]
    public interface IVsTextBufferProvider
    {
        [PreserveSig]
        int GetTextBuffer([MarshalAs(UnmanagedType.Interface)] out IVsTextLines buffer);
        [PreserveSig]
        int SetTextBuffer([MarshalAs(UnmanagedType.Interface)] IVsTextLines buffer);
        [PreserveSig]
        int LockTextBuffer([MarshalAs(UnmanagedType.Bool)] bool @lock);
    }
}
