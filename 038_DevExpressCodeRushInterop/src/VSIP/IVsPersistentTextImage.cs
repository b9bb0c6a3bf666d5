/*
 * Declares the managed view of a native COM interface for a text image: pointer-sized memory
 * blocks that can be allocated, resized and freed, the image length, loading text, and reading the
 * full text between an open call and a close call. PreserveSig keeps each native signature as
 * written, so HRESULTs come back as plain ints and nothing throws.
 */
namespace DevExpress.CodeRush.Interop.VSIP {
    [System.Runtime.InteropServices.Guid("C47FFD1E-D84E-43A5-8CBE-E4AD06BE795B")]
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVsPersistentTextImage {
        /// <summary>
        /// PreserveSig lets this method return the native pointer value directly instead of an
        /// HRESULT.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        nint Image_Alloc(int size);
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        nint Image_Realloc(nint ptr, int size);
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        void Image_Free(nint ptr);
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int Image_GetLength();
        /// <summary>
        /// text has no MarshalAs attribute, so as a COM interface parameter it crosses as a BSTR,
        /// unlike the explicit LPWStr used by Image_FullTextRead.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int Image_LoadText(string text, int length, vsStorageLoadFlags flags);
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int Image_OpenFullTextScan();
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int Image_FullTextRead([System.Runtime.InteropServices.In][System.Runtime.InteropServices.Out][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] ref string ppszText, out int piLength);
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int Image_CloseFullTextScan();
    }
}
