/*
 * One undoable action. Do performs it with access to the manager, and GetDescription yields its
 * display text as a BSTR. Every method reports an HRESULT instead of throwing, so failures show
 * only in return values.
 */
namespace DevExpress.CodeRush.Interop.OLE
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("894AD3B0-EF97-11CE-9BC9-00AA00608E01"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComVisible(true)]
    public interface IOleUndoUnit
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Do([In, MarshalAs(UnmanagedType.Interface)] IOleUndoManager pUndoManager);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetDescription([MarshalAs(UnmanagedType.BStr)] out string pbstr);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetUnitType(out Guid pClsid, out int plID);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int OnNextAdd();
    }
}
