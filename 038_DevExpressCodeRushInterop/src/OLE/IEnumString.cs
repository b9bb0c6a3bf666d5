/*
 * COM string enumerator, declared with int counts and a raw buffer pointer instead of a marshalled
 * array.
 */
namespace DevExpress.CodeRush.Interop.OLE
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("00000101-0000-0000-C000-000000000046"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IEnumString
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Next(int count, IntPtr strings, out int fetched);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Skip(int count);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Reset();
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Clone([MarshalAs(UnmanagedType.Interface)] out IEnumString stringEnum);
    }
}
