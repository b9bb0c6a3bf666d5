/*
 * Declares a single COM query that takes a range of lines from iLineStart to iLineEnd, plus a
 * reserved value, and returns commit flags through an out parameter; PreserveSig keeps the HRESULT
 * as an int.
 */
namespace DevExpress.CodeRush.Interop.VSIP {
    [System.Runtime.InteropServices.Guid("72E67329-8765-4586-8B15-0B445E6F3B57")]
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVsQueryLineChangeCommit {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int QuerySendEnterLineCommit([System.Runtime.InteropServices.In] uint dwReserved, [System.Runtime.InteropServices.In] int iLineStart, [System.Runtime.InteropServices.In] int iLineEnd, out QuerySendCommitFlags dwQuerySendCommitFlags);
    }
}
