/*
 * Activates and queries logical views, each identified by a Guid; the ref Guid parameters match
 * the native pointer-to-GUID arguments, so the Guid is passed by address.
 */
namespace DevExpress.CodeRush.Interop.VSIP {

	using System;
	using System.Runtime;
	using System.Runtime.InteropServices;


	/// <summary>
	/// IVsMultiViewDocumentView
	/// </summary>
	[ComVisible(true), Guid("0F4B629E-8C34-4b5e-A450-F9F8DCFE3009"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsMultiViewDocumentView {
		[PreserveSig()]
		int ActivateLogicalView([In] ref Guid rguidLogicalView);
		[PreserveSig()]
		int GetActiveLogicalView(out Guid pguidLogicalView);
		[PreserveSig()]
		int IsLogicalViewActive([In] ref Guid rguidLogicalView, [Out, MarshalAs(UnmanagedType.Bool)] out bool pIsActive);
	}
}
