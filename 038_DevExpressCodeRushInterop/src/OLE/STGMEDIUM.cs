/*
 * tymed_union is one pointer-sized slot, read according to tymed; pUnkForRelease is held as an
 * IUnknown.
 */
namespace DevExpress.CodeRush.Interop.OLE
{
    using System;
    using System.Runtime.InteropServices;

    public struct STGMEDIUM
    {
        public TYMED tymed;
        public IntPtr tymed_union;
        [MarshalAs(UnmanagedType.IUnknown)]
        public object pUnkForRelease;
    }
}
