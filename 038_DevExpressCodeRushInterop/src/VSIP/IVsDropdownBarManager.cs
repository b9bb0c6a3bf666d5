/*
 * Declares an IUnknown-based COM interface that adds a dropdown bar with a combo count and a
 * client, returns the bar, and removes it, each call returning an int HRESULT.
 */
using System;
using System.Runtime.InteropServices;

namespace DevExpress.CodeRush.Interop.VSIP {
	// IVsDropdownBarManager
	[ComVisible(true), Guid("5CCB1170-6527-4D88-BE3E-198F0EF5538D"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsDropdownBarManager {
		[PreserveSig]
		int AddDropdownBar(int comboCount, [MarshalAs(UnmanagedType.Interface)] IVsDropdownBarClient client);
		[PreserveSig]
		int GetDropdownBar([MarshalAs(UnmanagedType.Interface)] out IVsDropdownBar dropdownBar);
		[PreserveSig]
		int RemoveDropdownBar();
	}
}
