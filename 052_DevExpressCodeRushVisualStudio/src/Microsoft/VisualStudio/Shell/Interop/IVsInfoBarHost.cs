/*
 * Interop host that info bars are added to. AddInfoBar accepts any IVsUIElement, such as the
 * element returned by IVsInfoBarUIFactory.CreateInfoBar.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.VisualStudio.Shell.Interop
{
	[Guid("5580ae4b-c849-41f8-bc4c-fa7d8207f293"), ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), TypeIdentifier]
	public interface IVsInfoBarHost
	{
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void AddInfoBar([In, MarshalAs(UnmanagedType.Interface)] IVsUIElement uiElement);
	}
}
