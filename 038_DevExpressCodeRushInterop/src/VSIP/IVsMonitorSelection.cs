/*
 * Exposes the current selection and the command UI contexts through COM. AdviseSelectionEvents
 * returns a cookie that must be kept and later passed to UnadviseSelectionEvents.
 * GetCmdUIContextCookie turns a context Guid into the cookie that IsCmdUIContextActive and
 * SetCmdUIContext take.
 */
namespace DevExpress.CodeRush.Interop.VSIP {

	using System;
	using System.Runtime;
	using System.Runtime.InteropServices;

	/// <summary>
	/// IVsMonitorSelection
	/// </summary>
	[ComVisible(true), Guid("55AB9450-F9C7-4305-94E8-BEF12065338D"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsMonitorSelection {
		/// <summary>
		/// The hierarchy and selection-container pointers arrive as raw IntPtr values, so the
		/// caller wraps them and, by COM rules for out interface pointers, releases them.
		/// </summary>
		[PreserveSig()]
		int GetCurrentSelection(out IntPtr ppHier, [ComAliasName("VSITEMID")] out uint pitemid, [MarshalAs(UnmanagedType.Interface)] out IVsMultiItemSelect ppMIS, out IntPtr ppSC);
		[PreserveSig()]
		int AdviseSelectionEvents([In, MarshalAs(UnmanagedType.Interface)] IVsSelectionEvents psink, [ComAliasName("VSCOOKIE")] out uint pdwCookie);
		[PreserveSig()]
		int UnadviseSelectionEvents([In, ComAliasName("VSCOOKIE")] uint dwCookie);
		[PreserveSig()]
		int GetCurrentElementValue([In] VSSELELEMID elementid, [MarshalAs(UnmanagedType.Struct)] out object pvarValue);
		[PreserveSig()]
		int GetCmdUIContextCookie([In] ref Guid rguidCmdUI, [ComAliasName("VSCOOKIE")] out uint pdwCmdUICookie);
		[PreserveSig()]
		int IsCmdUIContextActive([In, ComAliasName("VSCOOKIE")] uint dwCmdUICookie, [MarshalAs(UnmanagedType.Bool)] out bool pfActive);
		[PreserveSig()]
		int SetCmdUIContext([In, ComAliasName("VSCOOKIE")] uint dwCmdUICookie, [In, MarshalAs(UnmanagedType.Bool)] bool pfActive);
	}
}
