/*
 * Declares a one-method COM interface whose initialization data arrives as a raw pointer that the
 * caller prepares in unmanaged memory.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace DevExpress.CodeRush.Interop.VSIP {
    [Guid("F229A34E-5880-4C20-94C3-717CF4BE1FDA"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComVisible(true)]
    public interface IVsTextBufferTempInit {
        [PreserveSig]
        int InitializeContentEx(IntPtr init);
    }
}
