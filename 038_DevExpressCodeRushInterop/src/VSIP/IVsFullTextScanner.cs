/*
 * Declares open, read and close calls for scanning text, with read returning a wide string and its
 * length.
 */
namespace DevExpress.CodeRush.Interop.VSIP {
	using System;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

	[Guid("BE93F7B1-F2FD-45B4-938D-1C66441CD421"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsFullTextScanner {
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int OpenFullTextScan();
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int FullTextRead([In, Out, MarshalAs(UnmanagedType.LPWStr)] ref string ppszText, out int piLength);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int CloseFullTextScan();
	}
}
