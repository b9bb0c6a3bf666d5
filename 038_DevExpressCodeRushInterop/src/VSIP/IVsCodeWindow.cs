/*
 * Declares the IUnknown-based COM interface of a code window that holds one text buffer and hands
 * out its primary, secondary and last-active text views. The runtime calls these methods by vtable
 * position, not by name, so their declared order must not change.
 */
using System;
using System.Runtime.InteropServices;

namespace DevExpress.CodeRush.Interop.VSIP {
	// IVsCodeWindow
	[ComVisible(true), Guid("8560CECD-DFAC-4F7B-9D2A-E6D9810F3443"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsCodeWindow {
		[PreserveSig]
		int SetBuffer([In, MarshalAs(UnmanagedType.Interface)] IVsTextLines pBuffer);
		[PreserveSig]
		int GetBuffer([MarshalAs(UnmanagedType.Interface)] out IVsTextLines ppBuffer);
		[PreserveSig]
		int GetPrimaryView([MarshalAs(UnmanagedType.Interface)] out IVsTextView ppView);
		[PreserveSig]
		int GetSecondaryView([MarshalAs(UnmanagedType.Interface)] out IVsTextView ppView);
		[PreserveSig]
		int SetViewClassID([In] ref Guid clsidView);
		[PreserveSig]
		int GetViewClassID(out Guid clsidView);
		/// <summary>
		/// The base caption goes in as a UTF-16 pointer string, while GetEditorCaption below
		/// returns the caption as a BSTR.
		/// </summary>
		[PreserveSig]
		int SetBaseEditorCaption([In, MarshalAs(UnmanagedType.LPWStr)] string pszBaseEditorCaption);
		[PreserveSig]
		int GetEditorCaption([In] READONLYSTATUS dwReadOnly, [MarshalAs(UnmanagedType.BStr)] out string pbstrEditorCaption);
		[PreserveSig]
		int Close();
		[PreserveSig]
		int GetLastActiveView([MarshalAs(UnmanagedType.Interface)] out IVsTextView ppView);
	}
}
