/*
 * Declares the COM interface of a synthetic text session, through which regions are added and
 * enumerated; UnadviseClient and Terminate end the client link and the session.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace DevExpress.CodeRush.Interop.VSIP {
    [Guid("0C71E351-5141-4B6F-B838-E212F0764875"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComVisible(true)]
    public interface IVsSyntheticTextSession {
        /// <summary>
        /// regions is a raw pointer, so the caller must place regionCount region descriptions in
        /// unmanaged memory and keep it valid for the call.
        /// </summary>
        [PreserveSig]
        int AddSyntheticRegions(vsChangeSyntheticRegionFlags flags, int regionCount, System.IntPtr regions, [MarshalAs(UnmanagedType.Interface)]out IVsEnumSyntheticRegions syntheticRegionEnum);
        [PreserveSig]
        int EnumSyntheticRegions(vsFindSyntheticRegionFlags flags, int cookie, ref TextSpan range, [MarshalAs(UnmanagedType.Interface)]out IVsEnumSyntheticRegions syntheticRegionEnum);
        [PreserveSig]
        int UnadviseClient();
        [PreserveSig]
        int Terminate();
    }
}
