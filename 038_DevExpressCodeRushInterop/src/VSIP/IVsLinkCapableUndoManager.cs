/*
 * Registers and unregisters an IVsLinkedUndoClient through COM; the unadvise call takes no cookie,
 * unlike the cookie-based advise pair in IVsMonitorSelection.
 */
namespace DevExpress.CodeRush.Interop.VSIP {

	using System;
	using System.Runtime;
	using System.Runtime.InteropServices;

	/// <summary>
	/// IVsLinkCapableUndoManager
	/// </summary>
	[ComVisible(true), Guid("F747D466-83CA-41D6-A0E8-3F78283D01E7"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsLinkCapableUndoManager {
		[PreserveSig()]
		int AdviseLinkedUndoClient([MarshalAs(UnmanagedType.Interface)] IVsLinkedUndoClient pClient);
		[PreserveSig()]
		int UnadviseLinkedUndoClient();
	}
}
