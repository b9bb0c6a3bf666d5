/*
 * Exposes one text-change callback as its own COM interface: OnChangesCommitted is restated with
 * new so that it occupies this interface's own vtable slot, and the span is passed by reference.
 */
namespace DevExpress.CodeRush.Interop.VSIP {
    [System.Runtime.InteropServices.Guid("7F57B996-148B-46DE-A261-B1A02E6D9DBA")]
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVsPreliminaryTextChangeCommitEvents : IVsFinalTextChangeCommitEvents {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        new void OnChangesCommitted(vsChangeCommitGestureFlags flags, ref TextSpan changed);
    }
}
