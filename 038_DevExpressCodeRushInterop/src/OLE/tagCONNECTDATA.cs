/*
 * Entry filled by IEnumConnections.Next: the connected object and the cookie for its connection.
 */
namespace DevExpress.CodeRush.Interop.OLE
{
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct tagCONNECTDATA
    {
        [MarshalAs(UnmanagedType.IUnknown)]
        public object pUnk;
        public uint dwCookie;
    }
}
