/*
 * Declares an IUnknown-based COM interface for marking and querying a clean undo state and for
 * registering and unregistering an undo-tracking events client.
 */
using System;
using System.Runtime.InteropServices;

namespace DevExpress.CodeRush.Interop.VSIP {
	[ComVisible(true), Guid("E33C4DCF-F50C-4356-8CD8-87A7F213337B"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsChangeTrackingUndoManager {
		[PreserveSig]
		int MarkCleanState();
		[PreserveSig]
		int QueryCleanState([MarshalAs(UnmanagedType.Bool)] out bool cleanState);
		[PreserveSig]
		int AdviseTrackingClient([MarshalAs(UnmanagedType.Interface)] IVsUndoTrackingEvents client);
		[PreserveSig]
		int UnadviseTrackingClient();
	}
}
