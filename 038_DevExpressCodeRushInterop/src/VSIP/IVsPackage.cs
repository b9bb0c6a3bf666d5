/*
 * Covers a package's lifecycle through COM: SetSite hands it a service provider, and QueryClose
 * and Close govern shutdown. The remaining methods create tools, reset defaults, and return
 * automation objects and property pages.
 */
namespace DevExpress.CodeRush.Interop.VSIP {

	using System;
	using System.Runtime;
	using System.Runtime.InteropServices;

	/// <summary>
	/// IVsPackage
	/// </summary>
	[ComVisible(true), Guid("D4F3F4B1-E900-4e51-ADB3-D532348F83CB"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsPackage {
		/// <summary>
		/// The fully qualified OLE IServiceProvider avoids a name clash with
		/// System.IServiceProvider, which the using System directive brings into scope.
		/// </summary>
		[PreserveSig()]
		int SetSite([In, MarshalAs(UnmanagedType.Interface)] DevExpress.CodeRush.Interop.OLE.IServiceProvider pSP);
		[PreserveSig()]
		int QueryClose([MarshalAs(UnmanagedType.Bool)] out bool pfCanClose);
		[PreserveSig()]
		int Close();
		[PreserveSig()]
		int GetAutomationObject([Out, MarshalAs(UnmanagedType.LPWStr)] string pszPropName, [MarshalAs(UnmanagedType.IDispatch)] out object ppDisp);
		[PreserveSig()]
		int CreateTool([In] ref Guid rguidPersistenceSlot);
		[PreserveSig()]
		int ResetDefaults([In] VSPKGRESETFLAGS grfFlags);
		[PreserveSig()]
		int GetPropertyPage([In] ref Guid rguidPage, [In, Out] IntPtr ppage);
		
	}
}
