/*
 * Declares an IUnknown-based COM interface for adding and removing adornments and for handling a
 * new text view; its three members must stay in this order because COM binds them by vtable slot.
 */
using System;
using System.Runtime.InteropServices;

namespace DevExpress.CodeRush.Interop.VSIP {
	// IVsCodeWindowManager
	[ComVisible(true), Guid("4758CB90-6110-4440-B577-2E3FC91E4B84"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsCodeWindowManager {
		[PreserveSig]
		int AddAdornments();
		[PreserveSig]
		int RemoveAdornments();
		[PreserveSig]
		int OnNewView([MarshalAs(UnmanagedType.Interface)] IVsTextView view);
	}
}
