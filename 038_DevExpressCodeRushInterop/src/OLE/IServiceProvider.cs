/*
 * Service lookup by a pair of GUIDs. The result comes back as a raw pointer that the caller wraps
 * and releases. Inside this namespace the name shadows System.IServiceProvider.
 */
namespace DevExpress.CodeRush.Interop.OLE
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("6d5140c1-7436-11ce-8034-00aa006009fa"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComVisible(true)]
    public interface IServiceProvider
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int QueryService([In] ref Guid guidService, [In] ref Guid riid, out IntPtr ppvObject);
    }
}
