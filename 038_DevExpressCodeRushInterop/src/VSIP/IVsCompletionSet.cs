/*
 * Declares a COM completion-set interface that exposes an indexed list of entries, each with
 * display text, glyph and description, together with an image list handle, an initial text extent,
 * best-match lookup for a typed prefix, commit and dismissal.
 */
using System;
using System.Runtime.InteropServices;

namespace DevExpress.CodeRush.Interop.VSIP {
	// IVsCompletionSet
	[ComVisible(true), Guid("0EF79249-B0BF-4CD0-A966-C4713546C3A5"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsCompletionSet {
		/// <summary>
		/// GetFlags and GetCount return their values directly rather than an HRESULT, because
		/// PreserveSig keeps the return type declared here.
		/// </summary>
		[PreserveSig]
		UpdateCompletionFlags GetFlags();
		[PreserveSig]
		int GetCount();
		/// <summary>
		/// The caller supplies the piGlyph array and the callee writes the glyph into it; the text
		/// is read back from a UTF-16 pointer string.
		/// </summary>
		[PreserveSig]
		int GetDisplayText([In] int iIndex, [MarshalAs(UnmanagedType.LPWStr)]out string ppszText, [Out][MarshalAs(UnmanagedType.LPArray)] int[] piGlyph);
		[PreserveSig]
		int GetImageList([ComAliasName("HANDLE")]out IntPtr phImages);
		[PreserveSig]
		int GetDescriptionText([In] int iIndex, [MarshalAs(UnmanagedType.BStr)] out string pbstrDescription);
		[PreserveSig]
		int GetInitialExtent(out int piLine, out int piStartCol, out int piEndCol);
		[PreserveSig]
		int GetBestMatch([In,MarshalAs(UnmanagedType.LPWStr)]string pszSoFar, [In]int iLength, out int piIndex, out UpdateCompletionFlags pdwFlags);
		[PreserveSig]
		int OnCommit([In,MarshalAs(UnmanagedType.LPWStr)]string pszSoFar, [In]int iIndex, [In,MarshalAs(UnmanagedType.Bool)] bool fSelected, [In]ushort cCommit, [MarshalAs(UnmanagedType.BStr)]out string pbstrCompleteWord);
		[PreserveSig]
		void Dismiss();
	}
}
