/*
 * COM enumerator over advise connections, each a STATDATA. Next fills up to celt entries, reports
 * the count and returns its HRESULT as an int under PreserveSig.
 */
namespace DevExpress.CodeRush.Interop.OLE
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("00000105-0000-0000-C000-000000000046"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IEnumSTATDATA
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Next(uint celt, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex=0), Out] STATDATA[] rgelt, out uint pceltFetched);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Skip(uint celt);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Reset();
        /// <summary>
        /// Clone yields a separate enumerator starting at the same position.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Clone([MarshalAs(UnmanagedType.Interface)] out IEnumSTATDATA ppenum);
    }
}
