/*
 * Undo manager binding. Open and Close bracket a parent unit, so units added between them nest
 * under it, and Add records a unit. UndoTo, RedoTo and DiscardFrom act on the stacks that
 * EnumUndoable and EnumRedoable list. Every method returns its HRESULT as an int, and declaration
 * order must match the native vtable.
 */
namespace DevExpress.CodeRush.Interop.OLE
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("D001F200-EF97-11CE-9BC9-00AA00608E01"), ComVisible(true)]
    public interface IOleUndoManager
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Open([In, MarshalAs(UnmanagedType.Interface)] IOleParentUndoUnit pPUU);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Close([In, MarshalAs(UnmanagedType.Interface)] IOleParentUndoUnit pPUU, [In, MarshalAs(UnmanagedType.Bool)] bool fCommit);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Add([In, MarshalAs(UnmanagedType.Interface)] IOleUndoUnit pUU);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetOpenParentState(out UASFLAGS pdwState);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int DiscardFrom([In, MarshalAs(UnmanagedType.Interface)] IOleUndoUnit pUU);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int UndoTo(IntPtr pUU);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int RedoTo(IntPtr pUU);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int EnumUndoable([MarshalAs(UnmanagedType.Interface)] out IEnumOleUndoUnits ppEnum);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int EnumRedoable([MarshalAs(UnmanagedType.Interface)] out IEnumOleUndoUnits ppEnum);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetLastUndoDescription([MarshalAs(UnmanagedType.BStr)] out string pBstr);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetLastRedoDescription([MarshalAs(UnmanagedType.BStr)] out string pBstr);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Enable([MarshalAs(UnmanagedType.Bool)] bool fEnable);
    }
}
