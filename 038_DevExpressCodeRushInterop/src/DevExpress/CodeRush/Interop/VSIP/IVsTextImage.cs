/*
 * Declares a COM interface, bound by its GUID and derived from IUnknown, through which managed
 * code reads, measures and edits a text image and converts between integer offsets and TextAddress
 * positions. PreserveSig on every method means each call returns its HRESULT as an int instead of
 * throwing, so callers must check that value before trusting any out parameter. Some calls pair
 * up: the cookie from AdviseTextImageEvents is what UnadviseTextImageEvents takes, and LockImage
 * is matched by UnlockImage with BufferLockFlags.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DevExpress.CodeRush.Interop.VSIP
{
	// IVsTextImage
	// This interface provides the ability to retrieve an object that will give 
	// the state of the text buffer at one instant in time. See the wiki page 
	// "Text buffer access methods" for details about this interface.
	[ComVisible(true), 
	Guid("67068DC0-C069-11d2-936C-D714766E8B50"), 
	InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsTextImage
	{
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetCharSize(out int pcch);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetLineSize(out int pcLines);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetOffsetOfTextAddress([In]TextAddress ta, out int piOffset);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetTextAddressOfOffset([In]int iOffset, out TextAddress pta);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int Replace([In]int dwFlags, [In]ref TextSpan pts, [In]int cch, [In, MarshalAs(UnmanagedType.LPWStr)]string pchText, out TextSpan ptsChanged);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetSpanLength([In]ref TextSpan pts, out int pcch);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetTextBSTR([In]ref TextSpan pts, out string pbstrText);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetText([In]ref TextSpan pts, [In]int cch, [MarshalAs(UnmanagedType.LPWStr)]out string psz);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetLineLength([In]int iLine, out int piLength);
		/// <summary>
		/// pLineData is passed as a raw pointer, so the caller supplies memory for the callee to
		/// fill, and that same pointer is then handed to ReleaseLine.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetLine([In]GLDE_FLAGS grfGet, [In]int iLine, [In]int iStartIndex, [In]int iEndIndex, [Out]nint pLineData);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int ReleaseLine([In]nint pLineData);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int AdviseTextImageEvents([In, MarshalAs(UnmanagedType.Interface)]IVsTextImageEvents pSink, out int pCookie);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int UnadviseTextImageEvents([In]int Cookie);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int LockImage([In] BufferLockFlags grfLock);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int UnlockImage([In] BufferLockFlags grfLock);
	}
}
