/*
 * Managed binding of the COM enumerator over connection points. PreserveSig returns each HRESULT
 * as an int instead of throwing an exception, so callers must check it.
 */
namespace DevExpress.CodeRush.Interop.OLE
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("B196B285-BAB4-101A-B69C-00AA00341D07"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComVisible(true)]
    public interface IEnumConnectionPoints
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Next([In] uint cConnections, [Out, MarshalAs(UnmanagedType.LPArray, ArraySubType=UnmanagedType.Interface, SizeParamIndex=0)] IConnectionPoint[] ppCP, out uint pcFetched);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Skip([In] uint cConnections);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Reset();
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Clone([MarshalAs(UnmanagedType.Interface)] out IEnumConnectionPoints ppEnum);
    }
}
