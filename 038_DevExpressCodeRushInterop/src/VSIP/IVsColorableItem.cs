/*
 * Declares a COM interface through which an item reports its default foreground and background
 * color indexes, its font flags and its display name, each through out parameters with an int
 * HRESULT return.
 */
using System;
using System.Runtime.InteropServices;

namespace DevExpress.CodeRush.Interop.VSIP {
	// IVsColorableItem
	[ComVisible(true), Guid("56694A40-78D0-45DD-AB15-681BC207579C"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsColorableItem {
		[PreserveSig]
		int GetDefaultColors(out COLORINDEX piForeground, out COLORINDEX piBackground);
		[PreserveSig]
		int GetDefaultFontFlags(out FONTFLAGS pdwFontFlags);
		[PreserveSig]
		int GetDisplayName([MarshalAs(UnmanagedType.BStr)] out string pbstrName);
	}
}
