/*
 * Declares an IUnknown-based COM interface that maps command names to GUID and ID pairs and back,
 * and enumerates command and macro names. PreserveSig makes each method return its HRESULT as an
 * int, so callers must check return codes rather than catch exceptions.
 */
using System;
using System.Runtime.InteropServices;

namespace DevExpress.CodeRush.Interop.VSIP {
	// IVsCmdNameMapping
	[ComVisible(true), Guid("6D10BA00-9465-4F93-8B1D-11E36EE1FF65"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsCmdNameMapping {
		[PreserveSig]
		int MapGUIDIDToName([In] ref Guid pguidCmdGroup, [In] UInt32 dwCmdID, [In] VSCMDNAMEOPTS grfOptions, [MarshalAs(UnmanagedType.BStr)] out string pbstrCmdName);
		[PreserveSig]
		int MapNameToGUIDID([In, MarshalAs(UnmanagedType.LPWStr)] string pszCmdName, out Guid pguidCmdGroup, out UInt32 pdwCmdID);
		[PreserveSig]
		int EnumNames([In] VSCMDNAMEOPTS grfOptions, [MarshalAs(UnmanagedType.Interface)] out OLE.IEnumString ppEnumString);
		[PreserveSig]
		int GetLastUpdated(out UInt32 pdwTickCount);
		[PreserveSig]
		int EnumMacroNames([In] VSCMDNAMEOPTS grfOptions, [MarshalAs(UnmanagedType.Interface)] out OLE.IEnumString ppEnumString);
	}
}
