/*
 * Declares three generations of a native COM project interface, each extending the one before.
 * Through them a caller checks whether a document belongs to the project, maps item ids to
 * document monikers, and opens, adds, removes, reopens and transfers items. A managed IUnknown
 * interface does not place its base interface's methods in its own vtable, so each derived
 * interface restates every inherited method with new, in the same order, before its own additions.
 * PreserveSig on every method means callers test the returned HRESULT themselves instead of
 * catching exceptions.
 */
namespace DevExpress.CodeRush.Interop.VSIP {
    /// <summary>
    /// The Guid is the interface identifier the runtime requests when casting a COM object to
    /// IVsProject; if it does not match what the native object answers to, that cast fails.
    /// </summary>
    [System.Runtime.InteropServices.Guid("CD4028ED-C4D8-44ba-890F-E7FB02A380C6")]
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVsProject {
        /// <summary>
        /// pszMkDocument goes in as a null-terminated UTF-16 string, and pfFound comes back as a
        /// 4-byte Win32 BOOL converted to bool. The VSITEMID alias on pitemid only annotates the
        /// type and changes no marshalling.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int IsDocumentInProject([System.Runtime.InteropServices.In][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string pszMkDocument, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Bool)] out bool pfFound, out VSDOCUMENTPRIORITY pdwPriority, [System.Runtime.InteropServices.ComAliasName("VSITEMID")] out uint pitemid);
        /// <summary>
        /// The moniker comes back as a BSTR, which the marshaller copies into a managed string and
        /// then frees, so the caller holds only the managed copy.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetMkDocument([System.Runtime.InteropServices.In][System.Runtime.InteropServices.ComAliasName("VSITEMID")] uint itemid, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pbstrMkDocument);
        /// <summary>
        /// rguidLogicalView is passed by reference, so the native side receives a pointer to the
        /// Guid. punkDocDataExisting is sent as a raw IUnknown, and a null argument crosses as a
        /// null pointer. The window frame returns wrapped as a managed interface.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int OpenItem([System.Runtime.InteropServices.In][System.Runtime.InteropServices.ComAliasName("VSITEMID")] uint itemid, [System.Runtime.InteropServices.In] ref System.Guid rguidLogicalView, [System.Runtime.InteropServices.In][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)] object punkDocDataExisting, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] out IVsWindowFrame ppWindowFrame);
        /// <summary>
        /// The service provider is typed with the interop namespace's own IServiceProvider, not
        /// System.IServiceProvider; these are distinct types, and an implementation cannot
        /// substitute one for the other.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetItemContext([System.Runtime.InteropServices.In][System.Runtime.InteropServices.ComAliasName("VSITEMID")] uint itemid, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] out DevExpress.CodeRush.Interop.OLE.IServiceProvider ppSP);
        /// <summary>
        /// Both inputs are LPWStr strings that stay owned by the caller, while the generated name
        /// returns as a BSTR that the marshaller frees after copying.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GenerateUniqueItemName([System.Runtime.InteropServices.In][System.Runtime.InteropServices.ComAliasName("VSITEMID")] uint itemidLoc, [System.Runtime.InteropServices.In][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string pszExt, [System.Runtime.InteropServices.In][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string pszSuggestedRoot, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pbstrItemName);
        /// <summary>
        /// SizeParamIndex = 3 counts parameters from zero, which ties the array to cFilesToOpen,
        /// the element count the native side reads, so the two must agree. For example, with two
        /// files cFilesToOpen is 2 and the array holds two paths. hwndDlgOwner is pointer-sized so
        /// that it can carry a window handle in both 32- and 64-bit processes.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int AddItem([System.Runtime.InteropServices.In][System.Runtime.InteropServices.ComAliasName("VSITEMID")] uint itemidLoc, [System.Runtime.InteropServices.In] VSADDITEMOPERATION dwAddItemOperation, [System.Runtime.InteropServices.In][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string pszItemName, [System.Runtime.InteropServices.In] uint cFilesToOpen, [System.Runtime.InteropServices.In][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray, ArraySubType = System.Runtime.InteropServices.UnmanagedType.LPWStr, SizeParamIndex = 3)] string[] rgpszFilesToOpen, [System.Runtime.InteropServices.In] nint hwndDlgOwner, out VSADDRESULT pResult);
    }
    /// <summary>
    /// IVsProject2 has its own interface identifier, so a native object that answers only to the
    /// IVsProject identifier cannot be cast to it.
    /// </summary>
    [System.Runtime.InteropServices.Guid("4AF886C3-7796-4c81-A174-4A87080DEE58")]
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVsProject2 : IVsProject {
        /// <summary>
        /// The six methods that follow restate IVsProject in its exact order and fill the first six
        /// slots after IUnknown. Moving or dropping one would shift RemoveItem and ReopenItem onto
        /// the wrong native functions.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        new int IsDocumentInProject([System.Runtime.InteropServices.In][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string pszMkDocument, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Bool)] out bool pfFound, out VSDOCUMENTPRIORITY pdwPriority, [System.Runtime.InteropServices.ComAliasName("VSITEMID")] out uint pitemid);
        /// <summary>
        /// new hides the inherited declaration in C#: a call through an IVsProject2 reference binds
        /// to this slot, and a call through an IVsProject reference binds to the base slot.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        new int GetMkDocument([System.Runtime.InteropServices.In][System.Runtime.InteropServices.ComAliasName("VSITEMID")] uint itemid, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pbstrMkDocument);
        /// <summary>
        /// This must match the base declaration attribute for attribute, because it describes the
        /// same native slot; a different MarshalAs here would marshal the same call differently
        /// depending on which interface the caller holds.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        new int OpenItem([System.Runtime.InteropServices.In][System.Runtime.InteropServices.ComAliasName("VSITEMID")] uint itemid, [System.Runtime.InteropServices.In] ref System.Guid rguidLogicalView, [System.Runtime.InteropServices.In][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)] object punkDocDataExisting, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] out IVsWindowFrame ppWindowFrame);
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        new int GetItemContext([System.Runtime.InteropServices.In][System.Runtime.InteropServices.ComAliasName("VSITEMID")] uint itemid, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] out DevExpress.CodeRush.Interop.OLE.IServiceProvider ppSP);
        /// <summary>
        /// Restated unchanged, because slot order, not the method name, decides which native
        /// function a call reaches.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        new int GenerateUniqueItemName([System.Runtime.InteropServices.In][System.Runtime.InteropServices.ComAliasName("VSITEMID")] uint itemidLoc, [System.Runtime.InteropServices.In][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string pszExt, [System.Runtime.InteropServices.In][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string pszSuggestedRoot, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pbstrItemName);
        /// <summary>
        /// This is the last of the restated base methods; every method declared after it is new to
        /// IVsProject2.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        new int AddItem([System.Runtime.InteropServices.In][System.Runtime.InteropServices.ComAliasName("VSITEMID")] uint itemidLoc, [System.Runtime.InteropServices.In] VSADDITEMOPERATION dwAddItemOperation, [System.Runtime.InteropServices.In][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string pszItemName, [System.Runtime.InteropServices.In] uint cFilesToOpen, [System.Runtime.InteropServices.In][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray, ArraySubType = System.Runtime.InteropServices.UnmanagedType.LPWStr, SizeParamIndex = 3)] string[] rgpszFilesToOpen, [System.Runtime.InteropServices.In] nint hwndDlgOwner, out VSADDRESULT pResult);
        /// <summary>
        /// First method added by IVsProject2. The marshaller passes dwReserved through untouched,
        /// and pfResult returns as a 4-byte BOOL converted to bool.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int RemoveItem([System.Runtime.InteropServices.In] uint dwReserved, [System.Runtime.InteropServices.In][System.Runtime.InteropServices.ComAliasName("VSITEMID")] uint itemid, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Bool)] out bool pfResult);
        /// <summary>
        /// Unlike OpenItem, this takes an editor-type Guid and a physical view name in addition to
        /// the logical view. Both Guids go by reference as pointers, and the view name is an LPWStr
        /// owned by the caller.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int ReopenItem([System.Runtime.InteropServices.In][System.Runtime.InteropServices.ComAliasName("VSITEMID")] uint itemid, [System.Runtime.InteropServices.In] ref System.Guid rguidEditorType, [System.Runtime.InteropServices.In][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string pszPhysicalView, [System.Runtime.InteropServices.In] ref System.Guid rguidLogicalView, [System.Runtime.InteropServices.In][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)] object punkDocDataExisting, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] out IVsWindowFrame ppWindowFrame);
    }
    /// <summary>
    /// IVsProject3 repeats the pattern one level deeper: it restates all eight IVsProject2 methods
    /// in order, then adds three of its own.
    /// </summary>
    [System.Runtime.InteropServices.Guid("1C11116E-4FF2-4a80-82DC-69F95042E0A4")]
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVsProject3 : IVsProject2 {
        /// <summary>
        /// The slots from here through ReopenItem mirror IVsProject2 exactly; inserting a method
        /// among them would move AddItemWithSpecific and the methods after it onto the wrong native
        /// entries.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        new int IsDocumentInProject([System.Runtime.InteropServices.In][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string pszMkDocument, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Bool)] out bool pfFound, out VSDOCUMENTPRIORITY pdwPriority, [System.Runtime.InteropServices.ComAliasName("VSITEMID")] out uint pitemid);
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        new int GetMkDocument([System.Runtime.InteropServices.In][System.Runtime.InteropServices.ComAliasName("VSITEMID")] uint itemid, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pbstrMkDocument);
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        new int OpenItem([System.Runtime.InteropServices.In][System.Runtime.InteropServices.ComAliasName("VSITEMID")] uint itemid, [System.Runtime.InteropServices.In] ref System.Guid rguidLogicalView, [System.Runtime.InteropServices.In][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)] object punkDocDataExisting, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] out IVsWindowFrame ppWindowFrame);
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        new int GetItemContext([System.Runtime.InteropServices.In][System.Runtime.InteropServices.ComAliasName("VSITEMID")] uint itemid, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] out DevExpress.CodeRush.Interop.OLE.IServiceProvider ppSP);
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        new int GenerateUniqueItemName([System.Runtime.InteropServices.In][System.Runtime.InteropServices.ComAliasName("VSITEMID")] uint itemidLoc, [System.Runtime.InteropServices.In][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string pszExt, [System.Runtime.InteropServices.In][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string pszSuggestedRoot, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pbstrItemName);
        /// <summary>
        /// The array rule is the same as in IVsProject: cFilesToOpen, at zero-based index 3, gives
        /// the element count the native side reads.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        new int AddItem([System.Runtime.InteropServices.In][System.Runtime.InteropServices.ComAliasName("VSITEMID")] uint itemidLoc, [System.Runtime.InteropServices.In] VSADDITEMOPERATION dwAddItemOperation, [System.Runtime.InteropServices.In][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string pszItemName, [System.Runtime.InteropServices.In] uint cFilesToOpen, [System.Runtime.InteropServices.In][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray, ArraySubType = System.Runtime.InteropServices.UnmanagedType.LPWStr, SizeParamIndex = 3)] string[] rgpszFilesToOpen, [System.Runtime.InteropServices.In] nint hwndDlgOwner, out VSADDRESULT pResult);
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        new int RemoveItem([System.Runtime.InteropServices.In] uint dwReserved, [System.Runtime.InteropServices.In][System.Runtime.InteropServices.ComAliasName("VSITEMID")] uint itemid, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Bool)] out bool pfResult);
        /// <summary>
        /// ReopenItem is the eighth restated slot and closes the inherited block.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        new int ReopenItem([System.Runtime.InteropServices.In][System.Runtime.InteropServices.ComAliasName("VSITEMID")] uint itemid, [System.Runtime.InteropServices.In] ref System.Guid rguidEditorType, [System.Runtime.InteropServices.In][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string pszPhysicalView, [System.Runtime.InteropServices.In] ref System.Guid rguidLogicalView, [System.Runtime.InteropServices.In][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)] object punkDocDataExisting, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] out IVsWindowFrame ppWindowFrame);
        /// <summary>
        /// Extends AddItem with editor selection: grfEditorFlags, an editor-type Guid, a physical
        /// view name and a logical-view Guid come between hwndDlgOwner and pResult. SizeParamIndex
        /// stays 3 because cFilesToOpen is still the fourth parameter; inserting a parameter before
        /// it would require changing the index.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int AddItemWithSpecific([System.Runtime.InteropServices.In][System.Runtime.InteropServices.ComAliasName("VSITEMID")] uint itemidLoc, [System.Runtime.InteropServices.In] VSADDITEMOPERATION dwAddItemOperation, [System.Runtime.InteropServices.In][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string pszItemName, [System.Runtime.InteropServices.In] uint cFilesToOpen, [System.Runtime.InteropServices.In][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray, ArraySubType = System.Runtime.InteropServices.UnmanagedType.LPWStr, SizeParamIndex = 3)] string[] rgpszFilesToOpen, [System.Runtime.InteropServices.In] nint hwndDlgOwner, [System.Runtime.InteropServices.In] VSSPECIFICEDITORFLAGS grfEditorFlags, [System.Runtime.InteropServices.In] ref System.Guid rguidEditorType, [System.Runtime.InteropServices.In][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string pszPhysicalView, [System.Runtime.InteropServices.In] ref System.Guid rguidLogicalView, out VSADDRESULT pResult);
        /// <summary>
        /// Takes the same editor-selection parameters as AddItemWithSpecific, plus an existing
        /// document-data object passed as a raw IUnknown; the resulting frame returns as an
        /// interface wrapper.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int OpenItemWithSpecific([System.Runtime.InteropServices.In][System.Runtime.InteropServices.ComAliasName("VSITEMID")] int itemid, [System.Runtime.InteropServices.In] VSSPECIFICEDITORFLAGS grfEditorFlags, [System.Runtime.InteropServices.In] ref System.Guid rguidEditorType, [System.Runtime.InteropServices.In][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string pszPhysicalView, [System.Runtime.InteropServices.In] ref System.Guid rguidLogicalView, [System.Runtime.InteropServices.In][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)] object punkDocDataExisting, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] out IVsWindowFrame ppWindowFrame);
        /// <summary>
        /// The old and new monikers go in as LPWStr strings owned by the caller, and the existing
        /// window frame goes in as an interface pointer; only an HRESULT comes back.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int TransferItem([System.Runtime.InteropServices.In][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string pszMkDocumentOld, [System.Runtime.InteropServices.In][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string pszMkDocumentNew, [System.Runtime.InteropServices.In][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] IVsWindowFrame punkWindowFrame);
    }
}
