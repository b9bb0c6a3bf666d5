/*
 * Declares the COM entry point for synthetic text sessions. GetSyntheticTextSession finds a
 * session by its owning object. CreateSyntheticTextSession builds one tied to an owner, marshalled
 * as a raw IUnknown, and to an IVsSyntheticTextClient for callbacks.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace DevExpress.CodeRush.Interop.VSIP {
    [Guid("2AB20832-0942-42F9-974F-4E65B85DABF3"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComVisible(true)]
    public interface IVsSyntheticTextManager {
        [PreserveSig]
        int GetSyntheticTextSession([MarshalAs(UnmanagedType.IUnknown)] object owningObject, [MarshalAs(UnmanagedType.Interface)] out IVsSyntheticTextSession session);
        [PreserveSig]
        int CreateSyntheticTextSession(int flags, [MarshalAs(UnmanagedType.IUnknown)] object owningObject, [MarshalAs(UnmanagedType.Interface)] IVsSyntheticTextClient client, [MarshalAs(UnmanagedType.Interface)] out IVsSyntheticTextSession session);
    }
}
