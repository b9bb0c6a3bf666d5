/*
 * Declares a COM event sink for buffer data. OnFileChanged gets change and attribute flags as raw
 * uint values and returns nothing, while OnLoadCompleted returns an HRESULT.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DevExpress.CodeRush.Interop.VSIP {
    [Guid("B7515E7A-70F0-44ED-96B7-FB7EB6450C10"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComVisible(true)]
    public interface IVsTextBufferDataEvents {
        [PreserveSig]
        void OnFileChanged(uint grfChange, uint dwFileAttrs);
        [PreserveSig]
        int OnLoadCompleted([MarshalAs(UnmanagedType.Bool)] bool fReload);
    }
}
