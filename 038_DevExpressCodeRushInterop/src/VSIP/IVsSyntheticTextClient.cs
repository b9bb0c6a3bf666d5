/*
 * Declares the callback interface a caller passes to
 * IVsSyntheticTextManager.CreateSyntheticTextSession, with each region callback naming the
 * IVsSyntheticRegion concerned. OnSyntheticRegionChange and OnBeforeSessionEnd return void even
 * under PreserveSig, so no failure code comes back from them. The tip, error and marker-command
 * methods return an HRESULT and deliver results through out parameters.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace DevExpress.CodeRush.Interop.VSIP {
    [Guid("1A8FBF86-5949-4E08-B9B6-F528AFB2DF9C"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComVisible(true)]
    public interface IVsSyntheticTextClient {
        [PreserveSig]
        void OnSyntheticRegionChange([MarshalAs(UnmanagedType.Interface)] IVsSyntheticRegion syntheticRegion, vsSyntheticRegionEvent eventCode);
        [PreserveSig]
        int GetTipText([MarshalAs(UnmanagedType.Interface)] IVsSyntheticRegion syntheticRegion, out string text);
        [PreserveSig]
        int GetErrorText(int reason, [MarshalAs(UnmanagedType.Interface)] IVsSyntheticRegion syntheticRegion, out string text);
        [PreserveSig]
        int GetMarkerCommandInfo([MarshalAs(UnmanagedType.Interface)] IVsSyntheticRegion syntheticRegion, int item, out string text, out int flags);
        [PreserveSig]
        int ExecMarkerCommand([MarshalAs(UnmanagedType.Interface)] IVsSyntheticRegion syntheticRegion, int item);
        [PreserveSig]
        void OnBeforeSessionEnd();
    }
}
