/*
 * Lets a caller enumerate colorable items: GetItemCount reports how many exist, and
 * GetColorableItem then fetches one by index as an interface wrapper. Because of PreserveSig, both
 * return their HRESULTs as ints.
 */
namespace DevExpress.CodeRush.Interop.VSIP {
    [System.Runtime.InteropServices.Guid("100B9A33-905C-4312-B2A2-452189F19AB9")]
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVsProvideColorableItems {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetItemCount(out int count);
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetColorableItem(int index, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] out IVsColorableItem item);
    }
}
