/*
 * Declares managed views of Visual Studio editor and shell COM interfaces, so managed code can
 * call the native implementations or implement them for the host. Each interface derives from
 * IUnknown, so the runtime builds its vtable in declaration order after the three IUnknown slots,
 * and the Guid attribute supplies the IID used when a COM object is cast to the interface. Every
 * method has PreserveSig, so the native HRESULT comes back as the int return value instead of
 * being thrown as an exception. Callers must check that value themselves, and out values mean
 * nothing when it reports failure. The interfaces refer to each other: a hidden-text session is
 * handed out by the manager and in turn hands out region enumerators.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Diagnostics.CodeAnalysis;

namespace DevExpress.CodeRush.Interop.VSIP {
	/// <summary>
	/// pOwningObject is marshaled as a bare IUnknown, so any COM object can be passed as the owner.
	/// The session only becomes usable through the out parameter when the returned int reports
	/// success.
	/// </summary>
	[Guid("0E5B1E59-53A7-4636-ADBB-0B23C561E293")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsHiddenTextManager
	{
		// Methods:
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetHiddenTextSession([In, MarshalAs(UnmanagedType.IUnknown)] object pOwningObject, [Out, MarshalAs(UnmanagedType.Interface)] out IVsHiddenTextSession ppSession);
		/// <summary>
		/// pClient is marshaled as an interface pointer, so a managed IVsHiddenTextClient
		/// implementation reaches native code through a COM callable wrapper. dwFlags is passed
		/// through as a plain 32-bit value.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int CreateHiddenTextSession([In] int dwFlags, [In, MarshalAs(UnmanagedType.IUnknown)] object pOwningObject, [In, MarshalAs(UnmanagedType.Interface)] IVsHiddenTextClient pClient, [Out, MarshalAs(UnmanagedType.Interface)] out IVsHiddenTextSession ppState);
	}
	/// <summary>
	/// In AddHiddenRegions, rgHidReg is a raw IntPtr rather than a typed array. The caller must
	/// place cRegions region structures in unmanaged memory and keep that memory alive for the
	/// call, because the callee reads cRegions entries starting at that address.
	/// </summary>
	[Guid("82B21BAE-664B-43E1-95B1-0302805FF7D3")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsHiddenTextSession
	{
		// Methods:
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int AddHiddenRegions([In] CHANGE_HIDDEN_REGION_FLAGS dwUpdateFlags, [In] int cRegions, [In] IntPtr rgHidReg, [Out, MarshalAs(UnmanagedType.Interface)] out IVsEnumHiddenRegions ppEnum);
		/// <summary>
		/// The [In] ref modifier sends the TextSpan by address rather than by value; the filter
		/// flags and cookie travel as plain values.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int EnumHiddenRegions([In] FIND_HIDDEN_REGION_FLAGS dwFindFlags, [In] int dwCookie, [In] ref TextSpan ptsRange, [Out, MarshalAs(UnmanagedType.Interface)] out IVsEnumHiddenRegions ppEnum);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int UnadviseClient();
		/// <summary>
		/// These two members sit in the last vtable slots of the session, so inserting a member
		/// above them changes the slot native code calls.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int Terminate();

	}
	/// <summary>
	/// Declaration order fixes the vtable slots here, and each member, the numbered placeholders
	/// included, occupies exactly one slot. Removing or reordering any member would send later
	/// calls, such as the event advise methods, to the wrong native entry.
	/// </summary>
	[Guid("59B2D1D0-5DB0-4f9f-9609-13F0168516D6")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsHierarchy
	{
		// Methods:
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int SetSite([In, MarshalAs(UnmanagedType.Interface)] OLE.IServiceProvider pSP);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetSite([Out, MarshalAs(UnmanagedType.Interface)] out OLE.IServiceProvider ppSP);
		/// <summary>
		/// UnmanagedType.Bool marshals the flag as a 4-byte Win32 BOOL, where any nonzero value
		/// becomes true.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int QueryClose([Out, MarshalAs(UnmanagedType.Bool)] out bool pfCanClose);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int Close();
		/// <summary>
		/// ComAliasName only records the native typedef and marshaling stays a 32-bit int. An
		/// unsigned native item id above int.MaxValue therefore reads as negative here, e.g.
		/// 0xFFFFFFFE arrives as -2.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetGuidProperty([In, ComAliasName("VSITEMID")] int itemid, [In] VSHPROPID propId, out Guid pguid);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int SetGuidProperty([In, ComAliasName("VSITEMID")] int itemid, [In] VSHPROPID propid, [In] ref Guid rguid);
		/// <summary>
		/// The native VARIANT comes back as a boxed object whose runtime type depends on propid, so
		/// callers must cast accordingly.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetProperty([In, ComAliasName("VSITEMID")] int itemid, [In] VSHPROPID propid, out object pvar);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int SetProperty([In, ComAliasName("VSITEMID")] int itemid, [In] VSHPROPID propid, [In] object var);
		/// <summary>
		/// iidHierarchyNested picks the interface the nested hierarchy is returned as, but it is
		/// marshaled as plain IUnknown and must be cast by the caller. pitemidNested is the item id
		/// inside that nested hierarchy.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetNestedHierarchy([In, ComAliasName("VSITEMID")] int itemid, [In] ref Guid iidHierarchyNested, [Out, MarshalAs(UnmanagedType.IUnknown)] out object ppHierarchyNested, [ComAliasName("VSITEMID")] out int pitemidNested);
		/// <summary>
		/// The BSTR returned by the callee is converted to a managed string by the marshaler, which
		/// also frees the native copy.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetCanonicalName([In, ComAliasName("VSITEMID")] int itemid, [Out, MarshalAs(UnmanagedType.BStr)] out string pbstrName);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int ParseCanonicalName([In, MarshalAs(UnmanagedType.LPWStr)] string pszName, [Out, ComAliasName("VSITEMID")] out int pitemid);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int Unused0();  // ***********  Not in the .IDL file, as can be seen here: http://msdn.microsoft.com/en-us/library/microsoft.visualstudio.shell.interop.ivshierarchy_members.aspx
		/// <summary>
		/// The cookie returned here identifies the subscription and must be passed back to
		/// UnadviseHierarchyEvents to detach the same sink.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int AdviseHierarchyEvents([In, MarshalAs(UnmanagedType.Interface)] IVsHierarchyEvents pEventSink, [ComAliasName("VSCOOKIE")] out int pdwCookie);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int UnadviseHierarchyEvents([In, ComAliasName("VSCOOKIE")] int dwCookie);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int Unused1();  // ***********  Not in the .IDL file, as can be seen here: http://msdn.microsoft.com/en-us/library/microsoft.visualstudio.shell.interop.ivshierarchy_members.aspx
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int Unused2();  // ***********  Not in the .IDL file, as can be seen here: http://msdn.microsoft.com/en-us/library/microsoft.visualstudio.shell.interop.ivshierarchy_members.aspx
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int Unused3();  // ***********  Not in the .IDL file, as can be seen here: http://msdn.microsoft.com/en-us/library/microsoft.visualstudio.shell.interop.ivshierarchy_members.aspx
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int Unused4();  // ***********  Not in the .IDL file, as can be seen here: http://msdn.microsoft.com/en-us/library/microsoft.visualstudio.shell.interop.ivshierarchy_members.aspx
	}
	/// <summary>
	/// Implemented by the sink handed to AdviseHierarchyEvents. Because of PreserveSig, each
	/// handler's int return goes back to the hierarchy as its HRESULT rather than surfacing as an
	/// exception.
	/// </summary>
	[Guid("6DDD8DC3-32B2-4bf1-A1E1-B6DA40526D1E")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsHierarchyEvents
	{
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int OnItemAdded([In, ComAliasName("VSITEMID")] int itemidParent, [In, ComAliasName("VSITEMID")] int itemidSiblingPrev, [In, ComAliasName("VSITEMID")] int itemidAdded);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int OnItemsAppended([In, ComAliasName("VSITEMID")] int itemidParent);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int OnItemDeleted([In, ComAliasName("VSITEMID")] int itemid);
		/// <summary>
		/// flags is declared uint, unlike the int item ids, so its full 32-bit range keeps its
		/// sign-free value.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int OnPropertyChanged([In, ComAliasName("VSITEMID")] int itemid, [In] VSHPROPID propid, [In] uint flags);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int OnInvalidateItems([In, ComAliasName("VSITEMID")] int itemidParent);
		/// <summary>
		/// The icon arrives as a raw handle in an IntPtr with no managed wrapper around it.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int OnInvalidateIcon([In] IntPtr hicon);
	}
	/// <summary>
	/// GetHighlightRect uses an [Out] LPArray, so the caller must allocate the RECT array before
	/// the call; the marshaler copies the filled elements back afterwards.
	/// </summary>
	[Guid("22212CD2-83FF-11d2-92E6-005345000000")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsHighlight
	{
		// Methods:
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetHighlightRect([Out, MarshalAs(UnmanagedType.LPArray)] RECT[] prc);
	}
	/// <summary>
	/// Each get_ method is a property getter declared as a plain method, returning its value
	/// through the out parameter instead of a managed property.
	/// </summary>
	[Guid("098FCA58-5F42-11d3-8BDC-00C04F8EC28C")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsInstalledProduct
	{
		// Methods:
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int get_IdBmpSplash(out uint pIdBmp);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int get_OfficialName([MarshalAs(UnmanagedType.BStr)] out string pbstrName);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int get_ProductID([MarshalAs(UnmanagedType.BStr)] out string pbstrPID);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int get_ProductDetails([MarshalAs(UnmanagedType.BStr)] out string pbstrProductDetails);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int get_IdIcoLogoForAboutbox(out uint pIdIco);
	}
	[Guid("2EC892AF-9642-417f-B452-8AA1ACBFBA99")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsInvisibleEditor
	{
		/// <summary>
		/// The document data comes back as a raw interface pointer for riid rather than as a
		/// wrapped object. Following COM reference rules, the caller owns that reference and must
		/// release it, e.g. with Marshal.Release after Marshal.GetObjectForIUnknown.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetDocData([MarshalAs(UnmanagedType.Bool)] bool fEnsureWritable, [In] ref Guid riid, out IntPtr ppDocData);
	}
	[Guid("14439CDE-B6CF-4dd6-9615-67E8B3DF380D")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsInvisibleEditorManager
	{
		/// <summary>
		/// The document moniker is sent as a null-terminated UTF-16 string, while the project and
		/// factory travel as interface pointers.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int RegisterInvisibleEditor([MarshalAs(UnmanagedType.LPWStr)] string pszMkDocument, [MarshalAs(UnmanagedType.Interface)] IVsProject pProject, EDITORREGFLAGS dwFlags, [MarshalAs(UnmanagedType.Interface)] IVsSimpleDocFactory pFactory, [MarshalAs(UnmanagedType.Interface)] out IVsInvisibleEditor ppEditor);
	}
	[Guid("BA303DF5-6283-4961-A4CE-76D4F0662D11")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsLanguageBlock
	{
		/// <summary>
		/// The string out parameter has no MarshalAs, so COM interop uses the default BSTR
		/// marshaling. blockAvailable is a 4-byte BOOL.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetCurrentBlock([MarshalAs(UnmanagedType.Interface)] IVsTextLines buffer, int currentLine, int currentChar, out TextSpan blockSpan, out string description, [MarshalAs(UnmanagedType.Bool)] out bool blockAvailable);
	}

	[Guid("2ED7B280-B372-415E-862D-D7D9AEAFCD10")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsLanguageClipboardOps
	{
		/// <summary>
		/// IDataObject is fully qualified because the ComTypes namespace imported above declares a
		/// type of the same name. An unqualified use would be ambiguous and would not compile.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetDataObject([MarshalAs(UnmanagedType.Interface)] IVsTextView view, [MarshalAs(UnmanagedType.Interface)] IVsTextLayer layer, [MarshalAs(UnmanagedType.Interface)] out Microsoft.VisualStudio.OLE.Interop.IDataObject dataObject);
		/// <summary>
		/// IsTextData has no out parameter, so its answer comes back only through the returned int.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int IsTextData([MarshalAs(UnmanagedType.Interface)] Microsoft.VisualStudio.OLE.Interop.IDataObject dataObject);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int TextFromData([MarshalAs(UnmanagedType.Interface)] IVsTextLayer layer, [MarshalAs(UnmanagedType.Interface)] Microsoft.VisualStudio.OLE.Interop.IDataObject dataObject, out vsTextDataFlags flags, out string text);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int DataObjectRendered([MarshalAs(UnmanagedType.Interface)] IVsTextLines textLines, int hint, ref TextSpan insertedText);
	}

	[Guid("19404D57-F8E4-42F4-9255-B8F889B0C50C")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsLanguageContextProvider
	{
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int UpdateLanguageContext(vsLanguageContextHint hint, [MarshalAs(UnmanagedType.Interface)] IVsTextLines buffer, ref TextSpan selection, [MarshalAs(UnmanagedType.Interface)] object context);
	}
	[Guid("F30A6A07-5340-4C0E-B312-5772558B0E63")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsLanguageDebugInfo
	{
		/// <summary>
		/// The proximity expressions come back as a BSTR enumerator, which the caller walks rather
		/// than receiving an array.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetProximityExpressions([MarshalAs(UnmanagedType.Interface)] IVsTextBuffer buffer, int line, int column, int lineCount, [MarshalAs(UnmanagedType.Interface)] out IVsEnumBSTR bstrEnum);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int ValidateBreakpointLocation([MarshalAs(UnmanagedType.Interface)] IVsTextBuffer buffer, int line, int column, out TextSpan codeSpan);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetNameOfLocation([MarshalAs(UnmanagedType.Interface)] IVsTextBuffer buffer, int line, int column, out string name, out int lineOffset);
		/// <summary>
		/// These strings carry no MarshalAs attribute, so they use the COM default of BSTR in both
		/// directions.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetLocationOfName(string name, out string documentName, out TextSpan locationSpan);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int ResolveName(string name, vsResolveNameFlags flags, [MarshalAs(UnmanagedType.Interface)] out IVsEnumDebugName debugNameEnum);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetLanguageID([MarshalAs(UnmanagedType.Interface)] IVsTextBuffer buffer, int line, int column, out Guid languageServiceId);
		/// <summary>
		/// Like IsTextData, this reports its result solely through the returned int.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int IsMappedLocation([MarshalAs(UnmanagedType.Interface)] IVsTextBuffer buffer, int line, int column);
	}
	[Guid("11DDB920-52C7-4237-8610-9FE8BB11656D")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsLanguageInfo
	{
		// This method retrieves the name of the language associated with this service.
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetLanguageName([MarshalAs(UnmanagedType.BStr)] out string bstrName);
		// This method is used to retrieve the list of supported file extensions.
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetFileExtensions([MarshalAs(UnmanagedType.BStr)] out string pbstrExtensions);
		// This method is used to retrieve the colorizer associated with this language.
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetColorizer([MarshalAs(UnmanagedType.Interface)] IVsTextLines pBuffer, [MarshalAs(UnmanagedType.Interface)] out IVsColorizer ppColorizer);
		// This method retrieves the code window manager. The code window manager is responsible for managing code windows.
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetCodeWindowManager([MarshalAs(UnmanagedType.Interface)] IVsCodeWindow pCodeWin, [MarshalAs(UnmanagedType.Interface)] out IVsCodeWindowManager ppCodeWinMgr);
	}

	/// <summary>
	/// TextAddress is passed by value, while ptsSel is sent by address through [In] ref.
	/// </summary>
	[Guid("518020A6-8D59-4C80-9AAE-015AB9DCC3DE")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsLanguageTextOps
	{
		// Methods:
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetDataTip([MarshalAs(UnmanagedType.Interface)] IVsTextLayer pTextLayer, [In] ref TextSpan ptsSel, out TextSpan ptsTip, [MarshalAs(UnmanagedType.BStr)] out string pbstrText);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetPairExtent([MarshalAs(UnmanagedType.Interface)] IVsTextLayer pTextLayer, TextAddress ta, out TextSpan pts);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetWordExtent([MarshalAs(UnmanagedType.Interface)] IVsTextLayer pTextLayer, TextAddress ta, WORDEXTFLAGS flags, out TextSpan pts);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int Format([MarshalAs(UnmanagedType.Interface)] IVsTextLayer pTextLayer, [In] ref TextSpan ptsSel);
	}

	[Guid("35E88F96-047C-443C-A336-91BB8E2B40EC")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsLastChangeTimeProvider
	{
		/// <summary>
		/// FILETIME counts 100-nanosecond ticks since 1601 split across two 32-bit halves. To get a
		/// DateTime, combine them as ((long)dwHighDateTime &lt;&lt; 32) | (uint)dwLowDateTime; the
		/// uint cast stops a negative low half from sign-extending. Pass the result to
		/// DateTime.FromFileTimeUtc.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetLastChangeTime(out System.Runtime.InteropServices.ComTypes.FILETIME fileTime);
	}

	[Guid("60BD661B-133C-4B5C-A335-4B174C5A352F")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsLayeredTextView
	{
		// Methods:
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetSelectedAtom(vsGetSelectedAtomFlags flags, [MarshalAs(UnmanagedType.IUnknown)] out object atom);
		/// <summary>
		/// Both selection-state methods take SelectionState by ref, so the struct travels by
		/// address, and layer names the text layer whose coordinates the state is expressed in.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetRelativeSelectionState(vsRelativeSelectionStateFlags flags, [MarshalAs(UnmanagedType.Interface)] IVsTextLayer layer, ref SelectionState state);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int SetRelativeSelectionState(vsRelativeSelectionStateFlags flags, [MarshalAs(UnmanagedType.Interface)] IVsTextLayer layer, ref SelectionState state);
		/// <summary>
		/// No MarshalAs is given here, so the out IVsTextLayer uses default interface marshaling
		/// and comes back as a runtime-callable wrapper.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetTopmostLayer(out IVsTextLayer layer);
	}
}
