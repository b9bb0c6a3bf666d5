/*
 * COM enumerator over FORMATETC entries. Method order must follow the native interface, because
 * InterfaceIsIUnknown maps declarations to vtable slots in order. Each call returns its HRESULT as
 * an int.
 */
namespace DevExpress.CodeRush.Interop.OLE
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("00000103-0000-0000-C000-000000000046"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IEnumFORMATETC
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Next(uint celt, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex=0), Out] FORMATETC[] rgelt, out uint pceltFetched);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Skip(uint celt);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Reset();
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Clone([MarshalAs(UnmanagedType.Interface)] out IEnumFORMATETC ppenum);
    }
}
