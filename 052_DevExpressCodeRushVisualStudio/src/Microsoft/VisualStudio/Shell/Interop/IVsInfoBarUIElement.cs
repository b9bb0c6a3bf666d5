/*
 * Interop view of a shown info bar that can be closed and can register an event sink.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.VisualStudio.Shell.Interop
{
	[ComImport, Guid("369C66D9-2A2B-49CF-9E17-83A1679475B6"), TypeIdentifier, InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVsInfoBarUIElement : IVsUIElement
    {
        /// <summary>
        /// With PreserveSig, the HRESULT comes back as an int and is not turned into an exception,
        /// so callers check it.
        /// </summary>
        [PreserveSig]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        int Close();

        /// <summary>
        /// Keep the out cookie, because Unadvise needs it to detach that sink.
        /// </summary>
        [PreserveSig]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        int Advise([In, MarshalAs(UnmanagedType.Interface)] IVsInfoBarUIEvents eventSink, out uint cookie);

        [PreserveSig]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        int Unadvise([In] uint cookie);
    }
}
