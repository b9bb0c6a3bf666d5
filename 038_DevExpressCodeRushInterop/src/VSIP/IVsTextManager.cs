namespace DevExpress.CodeRush.Interop.VSIP {
	using System;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

	/// <summary>
	/// The IDE's text manager, declared up to the preferences it is asked for. The preference
	/// structures are passed as raw pointers so that the caller marshals them itself.
	/// </summary>
	[Guid("909F83E3-B3FC-4BBF-8820-64378744B39B"), ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsTextManager {
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int RegisterView([In] IntPtr pView, [In] IntPtr pBuffer);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int UnregisterView([In] IntPtr pView);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int EnumViews([In] IntPtr pBuffer, out IntPtr ppEnum);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int CreateSelectionAction([In] IntPtr pView, out IntPtr ppAction);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int MapFilenameToLanguageSID([In, MarshalAs(UnmanagedType.LPWStr)] string pszFileName, out Guid pguidLangSID);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetRegisteredMarkerTypeID([In] ref Guid pguidMarker, out int piMarkerTypeID);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetMarkerTypeInterface([In] int iMarkerTypeID, out IntPtr ppMarkerType);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetMarkerTypeCount(out int piMarkerTypeCount);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetUserPreferences([In] IntPtr pViewPrefs, [In] IntPtr pFramePrefs, [In] IntPtr pLangPrefs, [In] IntPtr pColorPrefs);
	}
}
