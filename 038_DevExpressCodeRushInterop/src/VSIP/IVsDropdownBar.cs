/*
 * Declares the COM interface of a dropdown bar. It attaches to a parent window handle with a combo
 * count and a client, detaches, returns its client, and reads, refreshes and sets the selection of
 * a combo chosen by index.
 */
using System;
using System.Runtime.InteropServices;

namespace DevExpress.CodeRush.Interop.VSIP {
	// IVsDropdownBar
	[ComVisible(true), Guid("D7820968-4CF8-4760-B633-570282E5F66D"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsDropdownBar {
		[PreserveSig]
		int Attach(IntPtr parentHandle, int comboCount, [MarshalAs(UnmanagedType.Interface)] IVsDropdownBarClient client);
		/// <summary>
		/// Detach returns nothing, so it has no HRESULT to check.
		/// </summary>
		[PreserveSig]
		void Detach();
		[PreserveSig]
		int GetCurrentSelection(int combo, out int currentSelection);
		[PreserveSig]
		int RefreshCombo(int combo, int newSelection);
		[PreserveSig]
		int GetClient([MarshalAs(UnmanagedType.Interface)] out IVsDropdownBarClient client);
		[PreserveSig]
		int SetCurrentSelection(int combo, int newSelection);
	}
}
