/*
 * COM enumerator over undo units, as produced by IOleUndoManager.EnumUndoable and EnumRedoable.
 */
namespace DevExpress.CodeRush.Interop.OLE
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("B3E7C340-EF97-11CE-9BC9-00AA00608E01"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComVisible(true)]
    public interface IEnumOleUndoUnits
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Next(uint cElt, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex=0), Out] IntPtr[] rgElt, out uint pcEltFetched);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Skip(uint cElt);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Reset();
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Clone([MarshalAs(UnmanagedType.Interface)] out IEnumOleUndoUnits ppEnum);
    }
}
