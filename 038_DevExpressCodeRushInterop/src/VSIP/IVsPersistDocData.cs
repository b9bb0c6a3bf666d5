/*
 * Declares two COM interfaces for a document's data object, covering loading, saving, dirty state,
 * renaming, registration and reloading. IVsPersistDocData2 repeats every base method with new, in
 * the same order, before adding three of its own. For interfaces marked InterfaceIsIUnknown, .NET
 * interop lays out only the methods declared on the interface itself, so the repeats keep the base
 * slots in the derived vtable.
 */
namespace DevExpress.CodeRush.Interop.VSIP {

	using System;
	using System.Runtime;
	using System.Runtime.InteropServices;

	/// <summary>
	/// IVsPersistDocData
	/// </summary>
	[ComVisible(true), Guid("D5D49C61-1C0B-4ea1-9ADB-A79FB1DBC7B5"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsPersistDocData {
		[PreserveSig()]
		int GetGuidEditorType(out Guid pClassID);
		[PreserveSig()]
		int IsDocDataDirty([MarshalAs(UnmanagedType.Bool)] out bool pfDirty);
		[PreserveSig()]
		int SetUntitledDocPath([MarshalAs(UnmanagedType.LPWStr)] string pszDocDataPath);
		[PreserveSig()]
		int LoadDocData([MarshalAs(UnmanagedType.LPWStr)] string pszMkDocument);
		/// <summary>
		/// pbstrMkDocumentNew returns the document's new moniker as a BSTR, and pfSaveCanceled
		/// reports whether the save was canceled.
		/// </summary>
		[PreserveSig()]
		int SaveDocData(VSSAVEFLAGS dwSave, [MarshalAs(UnmanagedType.BStr)] out string pbstrMkDocumentNew, [MarshalAs(UnmanagedType.Bool)] out bool pfSaveCanceled);
		[PreserveSig()]
		int Close();
		/// <summary>
		/// pHierNew is a raw IntPtr, so no managed wrapper is created for the hierarchy passed in.
		/// </summary>
		[PreserveSig()]
		int OnRegisterDocData(uint docCookie, IntPtr pHierNew, int itemidNew);
		[PreserveSig()]
		int RenameDocData(VSRDTATTRIB grfAttribs, IntPtr pHierNew, int itemidNew, [MarshalAs(UnmanagedType.LPWStr)] string pszMkDocumentNew);
		[PreserveSig()]
		int IsDocDataReloadable([MarshalAs(UnmanagedType.Bool)] out bool pfReloadable);
		[PreserveSig()]
		int ReloadDocData(VSRELOADDOCDATA grfFlags);
	}

	/// <summary>
	/// IVsPersistDocData2
	/// </summary>
	[ComVisible(true), Guid("9D71890D-090C-4b67-80C3-4CB55C600B60"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsPersistDocData2 : IVsPersistDocData {
		/// <summary>
		/// Moving, dropping or inserting any of these repeated methods shifts every slot after it,
		/// and native callers would then reach the wrong method.
		/// </summary>
		[PreserveSig()]
		new int GetGuidEditorType(out Guid pClassID);
		[PreserveSig()]
		new int IsDocDataDirty([MarshalAs(UnmanagedType.Bool)] out bool pfDirty);
		[PreserveSig()]
		new int SetUntitledDocPath([MarshalAs(UnmanagedType.LPWStr)] string pszDocDataPath);
		[PreserveSig()]
		new int LoadDocData([MarshalAs(UnmanagedType.LPWStr)] string pszMkDocument);
		[PreserveSig()]
		new int SaveDocData(VSSAVEFLAGS dwSave, [MarshalAs(UnmanagedType.BStr)] out string pbstrMkDocumentNew, [MarshalAs(UnmanagedType.Bool)] out bool pfSaveCanceled);
		[PreserveSig()]
		new int Close();
		[PreserveSig()]
		new int OnRegisterDocData(uint docCookie, IntPtr pHierNew, int itemidNew);
		[PreserveSig()]
		new int RenameDocData(VSRDTATTRIB grfAttribs, IntPtr pHierNew, int itemidNew, [MarshalAs(UnmanagedType.LPWStr)] string pszMkDocumentNew);
		[PreserveSig()]
		new int IsDocDataReloadable([MarshalAs(UnmanagedType.Bool)] out bool pfReloadable);
		[PreserveSig()]
		new int ReloadDocData(VSRELOADDOCDATA grfFlags);
		/// <summary>
		/// The three methods declared only on this interface follow the repeated base methods in
		/// slot order.
		/// </summary>
		[PreserveSig()]
		int SetDocDataDirty([MarshalAs(UnmanagedType.Bool)] bool fDirty);
		[PreserveSig()]
		int IsDocDataReadOnly([MarshalAs(UnmanagedType.Bool)] out bool pfReadOnly);
		[PreserveSig()]
		int SetDocDataReadOnly([MarshalAs(UnmanagedType.Bool)] bool fReadOnly);
	}
}
