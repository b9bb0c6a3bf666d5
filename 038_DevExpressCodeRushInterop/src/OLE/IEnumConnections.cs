/*
 * Managed binding of the COM enumerator over connections, each returned as a tagCONNECTDATA.
 * PreserveSig hands back the HRESULT as an int, so a short batch comes back as a nonzero success
 * code rather than as an exception.
 */
namespace DevExpress.CodeRush.Interop.OLE
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("B196B287-BAB4-101A-B69C-00AA00341D07"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IEnumConnections
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Next([In] uint cConnections, [Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex=0)] tagCONNECTDATA[] rgcd, out uint pcFetched);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Skip([In] uint cConnections);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Reset();
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Clone([MarshalAs(UnmanagedType.Interface)] out IEnumConnections ppEnum);
    }
}
