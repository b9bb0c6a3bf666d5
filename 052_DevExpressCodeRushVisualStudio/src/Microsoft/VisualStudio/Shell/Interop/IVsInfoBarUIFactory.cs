/*
 * Interop factory that turns an IVsInfoBar into an IVsInfoBarUIElement, which can then be passed
 * to IVsInfoBarHost.AddInfoBar.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.VisualStudio.Shell.Interop
{
	[Guid("15C4AB06-6C7C-4ECB-85AB-FBC32801DA39"), ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), TypeIdentifier]
	public interface IVsInfoBarUIFactory
	{
		[return: MarshalAs(UnmanagedType.Interface)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		IVsInfoBarUIElement CreateInfoBar([In, MarshalAs(UnmanagedType.Interface)] IVsInfoBar infoBar);
	}
}
