/*
 * One advise connection entry returned by IEnumSTATDATA.Next, with field order matching the native
 * layout.
 */
namespace DevExpress.CodeRush.Interop.OLE
{
    using System.Runtime.InteropServices;

    public struct STATDATA
    {
        public FORMATETC formatetc;
        public ADVF advf;
        [MarshalAs(UnmanagedType.Interface)]
        public IAdviseSink pAdvSink;
        public uint dwConnection;
    }
}
