namespace DevExpress.CodeRush.Interop.OLE
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Connection point of a COM event source. PreserveSig hands Advise's HRESULT back to
    /// ConnectionPointEventSink instead of throwing.
    /// </summary>
    [Guid("B196B286-BAB4-101A-B69C-00AA00341D07"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComVisible(true)]
    public interface IConnectionPoint
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetConnectionInterface(out Guid pIID);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetConnectionPointContainer([MarshalAs(UnmanagedType.IUnknown)] out object ppCPC);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Advise([In, MarshalAs(UnmanagedType.IUnknown)] object pUnkSink, out uint pdwCookie);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Unadvise([In] uint dwCookie);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int EnumConnections([MarshalAs(UnmanagedType.Interface)] out IEnumConnections ppEnum);
    }
}
