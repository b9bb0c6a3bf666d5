/*
 * Registers a find scope and hands back an int cookie. UnRegisterFindScope takes only that cookie,
 * so the caller must keep it from registration until unregistration, because it is the only link
 * between the two calls.
 */
namespace DevExpress.CodeRush.Interop.VSIP {
    [System.Runtime.InteropServices.Guid("08363D65-C178-4484-A293-D148173DD750")]
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVsRegisterFindScope {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int RegisterFindScope([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] IVsFindScope findScope, out int cookie);
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int UnRegisterFindScope(int cookie);
    }
}
