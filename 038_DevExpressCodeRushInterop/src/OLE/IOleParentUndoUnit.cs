/*
 * An undo unit that groups child units, extending IOleUndoUnit with nesting (Open, Close),
 * insertion (Add), lookup (FindUnit) and state (GetParentState). Every method returns its HRESULT
 * as an int.
 */
namespace DevExpress.CodeRush.Interop.OLE
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("A1FAF330-EF97-11CE-9BC9-00AA00608E01"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IOleParentUndoUnit : IOleUndoUnit
    {
        /// <summary>
        /// The four inherited methods are redeclared with new because an IUnknown-based interop
        /// interface exposes only its own declarations. They must stay first and in this order so
        /// that the later slots line up with the native vtable.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        new int Do([In, MarshalAs(UnmanagedType.Interface)] IOleUndoManager pUndoManager);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        new int GetDescription([MarshalAs(UnmanagedType.BStr)] out string pbstr);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        new int GetUnitType(out Guid pClsid, out int plID);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        new int OnNextAdd();
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Open([In, MarshalAs(UnmanagedType.Interface)] IOleParentUndoUnit pPUU);
        /// <summary>
        /// fCommit chooses whether the closed child unit is kept or discarded.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Close([In, MarshalAs(UnmanagedType.Interface)] IOleParentUndoUnit pPUU, [In, MarshalAs(UnmanagedType.Bool)] bool fCommit);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Add([In, MarshalAs(UnmanagedType.Interface)] IOleUndoUnit pUU);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int FindUnit([In, MarshalAs(UnmanagedType.Interface)] IOleUndoUnit pUU);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetParentState(out UASFLAGS pdwState);
    }
}
