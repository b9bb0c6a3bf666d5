/*
 * Declares managed COM interop signatures so .NET code can call, and be called back by, native
 * components for running-document tracking, saving, source-control glyphs and selection changes.
 * All of them are IUnknown-based, so the marshaller lays out each vtable in declaration order, and
 * every method uses PreserveSig so the int it returns is the raw HRESULT. Callers get cookies from
 * registration methods and hand them back to matching unregister or lock calls. Event interfaces
 * are implemented on the managed side and passed in as sinks.
 */
namespace DevExpress.CodeRush.Interop.VSIP
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The Guid is the IID the native side queries for; changing it or reordering methods breaks
    /// binding, since slots are matched by position.
    /// </summary>
    [Guid("BEA6BB4F-A905-49ca-A216-202DF370E07E"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComVisible(true)]
    public interface IVsRunningDocTableEvents
    {
        /// <summary>
        /// PreserveSig keeps the HRESULT as the return value instead of throwing, so implementers
        /// return 0 for success and failing calls must be checked by the caller.
        /// </summary>
        [PreserveSig]
        int OnAfterFirstDocumentLock([In] int docCookie, [In] VSRDTFLAGS dwRDTLockType, [In] int dwReadLocksRemaining, [In] int dwEditLocksRemaining);
        [PreserveSig]
        int OnBeforeLastDocumentUnlock([In] int docCookie, [In] VSRDTFLAGS dwRDTLockType, [In] int dwReadLocksRemaining, [In] int dwEditLocksRemaining);
        [PreserveSig]
        int OnAfterSave([In] int docCookie);
        [PreserveSig]
        int OnAfterAttributeChange([In] int docCookie, [In] VSRDTATTRIB grfAttribs);
        [PreserveSig]
        int OnBeforeDocumentWindowShow([In] int docCookie, [In, MarshalAs(UnmanagedType.Bool)] bool fFirstShow, [In, MarshalAs(UnmanagedType.Interface)] IVsWindowFrame pFrame);
        [PreserveSig]
        int OnAfterDocumentWindowHide([In] int docCookie, [In, MarshalAs(UnmanagedType.Interface)] IVsWindowFrame pFrame);
    }

    /// <summary>
    /// Base members are redeclared in the same order because .NET interop does not place inherited
    /// interface methods into a derived COM vtable; without them the derived slots would shift and
    /// calls would land on the wrong method.
    /// </summary>
    [Guid("15C7826F-443C-406d-98F8-55F6260669EC"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComVisible(true)]
    public interface IVsRunningDocTableEvents2 : IVsRunningDocTableEvents
    {
        [PreserveSig]
        int OnAfterFirstDocumentLock([In] int docCookie, [In] VSRDTFLAGS dwRDTLockType, [In] int dwReadLocksRemaining, [In] int dwEditLocksRemaining);
        [PreserveSig]
        int OnBeforeLastDocumentUnlock([In] int docCookie, [In] VSRDTFLAGS dwRDTLockType, [In] int dwReadLocksRemaining, [In] int dwEditLocksRemaining);
        [PreserveSig]
        int OnAfterSave([In] int docCookie);
        [PreserveSig]
        int OnAfterAttributeChange([In] int docCookie, [In] VSRDTATTRIB grfAttribs);
        [PreserveSig]
        int OnBeforeDocumentWindowShow([In] int docCookie, [In, MarshalAs(UnmanagedType.Bool)] bool fFirstShow, [In, MarshalAs(UnmanagedType.Interface)] IVsWindowFrame pFrame);
        [PreserveSig]
        int OnAfterDocumentWindowHide([In] int docCookie, [In, MarshalAs(UnmanagedType.Interface)] IVsWindowFrame pFrame);
        /// <summary>
        /// Carries old and new hierarchy, item id and document name side by side, so a rename or
        /// move can be seen as one change.
        /// </summary>
        [PreserveSig]
        int OnAfterAttributeChangeEx([In] int docCookie, [In] VSRDTATTRIB grfAttribs, [In] IntPtr pHierOld, [In] int itemidOld, [In, MarshalAs(UnmanagedType.LPWStr)] string pszMkDocumentOld, [In] IntPtr pHierNew, [In] int itemidNew, [In, MarshalAs(UnmanagedType.LPWStr)] string pszMkDocumentNew);
    }

    /// <summary>
    /// Repeats both base sets ahead of the new member for the same slot-layout reason, with
    /// OnBeforeSave appended last.
    /// </summary>
    [Guid("376ED667-F576-458f-B991-2CFD3EBC7B08"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVsRunningDocTableEvents3 : IVsRunningDocTableEvents2, IVsRunningDocTableEvents
    {
        [PreserveSig]
        int OnAfterFirstDocumentLock([In] int docCookie, [In] VSRDTFLAGS dwRDTLockType, [In] int dwReadLocksRemaining, [In] int dwEditLocksRemaining);
        [PreserveSig]
        int OnBeforeLastDocumentUnlock([In] int docCookie, [In] VSRDTFLAGS dwRDTLockType, [In] int dwReadLocksRemaining, [In] int dwEditLocksRemaining);
        [PreserveSig]
        int OnAfterSave([In] int docCookie);
        [PreserveSig]
        int OnAfterAttributeChange([In] int docCookie, [In] VSRDTATTRIB grfAttribs);
        [PreserveSig]
        int OnBeforeDocumentWindowShow([In] int docCookie, [In, MarshalAs(UnmanagedType.Bool)] bool fFirstShow, [In, MarshalAs(UnmanagedType.Interface)] IVsWindowFrame pFrame);
        [PreserveSig]
        int OnAfterDocumentWindowHide([In] int docCookie, [In, MarshalAs(UnmanagedType.Interface)] IVsWindowFrame pFrame);
        [PreserveSig]
        int OnAfterAttributeChangeEx([In] int docCookie, [In] VSRDTATTRIB grfAttribs, [In] IntPtr pHierOld, [In] int itemidOld, [In, MarshalAs(UnmanagedType.LPWStr)] string pszMkDocumentOld, [In] IntPtr pHierNew, [In] int itemidNew, [In, MarshalAs(UnmanagedType.LPWStr)] string pszMkDocumentNew);
        [PreserveSig]
        int OnBeforeSave([In] int docCookie);
    }

    [Guid("A928AA21-EA77-47ac-8A07-355206C94BDD"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVsRunningDocumentTable
    {
        /// <summary>
        /// The cookie returned here identifies the document in LockDocument, UnlockDocument,
        /// GetDocumentInfo and the notify methods.
        /// </summary>
        [PreserveSig]
        int RegisterAndLockDocument([In] VSRDTFLAGS grfRDTLockType, [In, MarshalAs(UnmanagedType.LPWStr)] string pszMkDocument, [In] IntPtr pHier, [In] int itemid, [In] IntPtr punkDocData, out int pdwCookie);
        [PreserveSig]
        int LockDocument([In] VSRDTFLAGS grfRDTLockType, [In] int dwCookie);
        [PreserveSig]
        int UnlockDocument([In] VSRDTFLAGS grfRDTLockType, [In] int dwCookie);
        /// <summary>
        /// The outputs are plain IntPtr values written by the native side, so the caller supplies
        /// the memory and reads results back itself, unlike the typed out parameter of
        /// RegisterAndLockDocument.
        /// </summary>
        [PreserveSig]
        int FindAndLockDocument([In] VSRDTFLAGS dwRDTLockType, [In, MarshalAs(UnmanagedType.LPWStr)] string pszMkDocument, [Out] IntPtr ppHier, [Out] IntPtr pitemid, [Out] IntPtr ppunkDocData, [Out] IntPtr pdwCookie);
        [PreserveSig]
        int RenameDocument([In, MarshalAs(UnmanagedType.LPWStr)] string pszMkDocumentOld, [In, MarshalAs(UnmanagedType.LPWStr)] string pszMkDocumentNew, [In] IntPtr pHier, [In] int itemidNew);
        /// <summary>
        /// Advise cookies are uint while document cookies are int; the value returned here must go
        /// unchanged to UnadviseRunningDocTableEvents to stop callbacks.
        /// </summary>
        [PreserveSig]
        int AdviseRunningDocTableEvents([In, MarshalAs(UnmanagedType.Interface)] IVsRunningDocTableEvents pSink, out uint pdwCookie);
        [PreserveSig]
        int UnadviseRunningDocTableEvents([In] uint dwCookie);
        /// <summary>
        /// pgrfRDTFlags is passed by reference in both directions; the BStr document name is turned
        /// into a managed string by the marshaller.
        /// </summary>
        [PreserveSig]
        int GetDocumentInfo([In] int docCookie, [In, Out] ref VSRDTFLAGS pgrfRDTFlags, out int pdwReadLocks, out int pdwEditLocks, [Out, MarshalAs(UnmanagedType.BStr)] out string pbstrMkDocument, [Out] IntPtr ppHier, [Out] IntPtr pitemid, [Out] IntPtr ppunkDocData);
        [PreserveSig]
        int NotifyDocumentChanged([In] int dwCookie, [In] VSRDTATTRIB grfDocChanged);
        [PreserveSig]
        int NotifyOnAfterSave([In] int dwCookie);
        [PreserveSig]
        int GetRunningDocumentsEnum([Out, MarshalAs(UnmanagedType.Interface)] out IEnumRunningDocuments ppenum);
        /// <summary>
        /// The hierarchy here is a typed interface, so the marshaller wraps it, unlike the raw
        /// IntPtr hierarchies in other methods.
        /// </summary>
        [PreserveSig]
        int SaveDocuments([In] VSRDTSAVEOPTIONS grfSaveOpts, [In, MarshalAs(UnmanagedType.Interface)] IVsHierarchy pHier, [In] int itemId, [In] int docCookie);
        [PreserveSig]
        int NotifyOnBeforeSave([In] int dwCookie);
        /// <summary>
        /// The lock-holder cookie returned here is the one UnregisterDocumentLockHolder expects.
        /// </summary>
        [PreserveSig]
        int RegisterDocumentLockHolder([In] VSREGDOCLOCKHOLDER grfRDLH, [In] int dwCookie, [In, MarshalAs(UnmanagedType.Interface)] IVsDocumentLockHolder pLockHolder, out int pdwLHCookie);
        [PreserveSig]
        int UnregisterDocumentLockHolder([In] int dwLHCookie);
        [PreserveSig]
        int ModifyDocumentFlags([In] int docCookie, [In] VSRDTFLAGS grfFlags, [In, MarshalAs(UnmanagedType.Bool)] bool fSet);
    }

    [Guid("C3E2ED14-4E64-4c26-84D7-68CCD071A0C8"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComVisible(true)]
    public interface IVsSaveOptionsDlg
    {
        /// <summary>
        /// An out LPWStr string is copied into a managed string and the native buffer is released
        /// with CoTaskMemFree by the marshaller.
        /// </summary>
        [PreserveSig]
        int ShowSaveOptionsDlg([In] uint dwReserved, [In, ComAliasName("HWND")] IntPtr hwndDlgParent, [MarshalAs(UnmanagedType.LPWStr)] out string bstrFileName);
    }

    [Guid("53544C4D-B927-4320-B9DA-13D2CB3EA93B"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVsSccManager2
    {
        [PreserveSig]
        int RegisterSccProject([MarshalAs(UnmanagedType.Interface)] IVsSccProject2 pscp2Project, [MarshalAs(UnmanagedType.LPWStr)] string pszSccProjectName, [MarshalAs(UnmanagedType.LPWStr)] string pszSccAuxPath, [MarshalAs(UnmanagedType.LPWStr)] string pszSccLocalPath, [MarshalAs(UnmanagedType.LPWStr)] string pszProvider);
        [PreserveSig]
        int UnregisterSccProject([In, MarshalAs(UnmanagedType.Interface)] IVsSccProject2 pscp2Project);
        /// <summary>
        /// SizeParamIndex=0 ties all three array lengths to cFiles, so output arrays must be
        /// allocated with at least that many elements; for cFiles = 3, three paths go in and three
        /// glyphs plus three statuses come back, index for index.
        /// </summary>
        [PreserveSig]
        int GetSccGlyph(int cFiles, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex=0, ArraySubType=UnmanagedType.LPWStr), In] string[] rgpszFullPaths, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex=0), Out] VsStateIcon[] rgsiGlyphs, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex=0), Out] SccStatus[] rgdwSccStatus);
        /// <summary>
        /// Takes the status as a plain int rather than the SccStatus enum used above, so callers
        /// may need to cast.
        /// </summary>
        [PreserveSig]
        int GetSccGlyphFromStatus(int dwSccStatus, out VsStateIcon psiGlyph);
        /// <summary>
        /// The Bool marshaling reads a 4-byte BOOL into pbInstalled.
        /// </summary>
        [PreserveSig]
        int IsInstalled([MarshalAs(UnmanagedType.Bool)] out bool pbInstalled);
        [PreserveSig]
        int BrowseForProject([MarshalAs(UnmanagedType.BStr)] out string pbstrDirectory, [MarshalAs(UnmanagedType.Bool)] out bool pfOK);
        [PreserveSig]
        int CancelAfterBrowseForProject();
    }

    [Guid("53544C4D-AC92-49AC-9172-603E01FA483A"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVsSccProject2
    {
        /// <summary>
        /// The three arrays are each sized by cAffectedNodes and are parallel: element i of each
        /// describes the same node.
        /// </summary>
        [PreserveSig]
        int SccGlyphChanged(int cAffectedNodes, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex=0), In] int[] rgitemidAffectedNodes, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex=0), In] VsStateIcon[] rgsiNewGlyphs, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex=0), In] int[] rgdwNewSccStatus);
        [PreserveSig]
        int SetSccLocation([MarshalAs(UnmanagedType.LPWStr)] string pszSccProjectName, [MarshalAs(UnmanagedType.LPWStr)] string pszSccAuxPath, [MarshalAs(UnmanagedType.LPWStr)] string pszSccLocalPath, [MarshalAs(UnmanagedType.LPWStr)] string pszSccProvider);
        /// <summary>
        /// The files and their flags come back as counted arrays, one flag per file.
        /// </summary>
        [PreserveSig]
        int GetSccFiles(int itemid, out CALPOLESTR pCaStringsOut, out CADWORD pCaFlagsOut);
        /// <summary>
        /// Returns the same counted-array pair as GetSccFiles, for the entries attached to
        /// pszSccFile.
        /// </summary>
        [PreserveSig]
        int GetSccSpecialFiles(int itemid, [MarshalAs(UnmanagedType.LPWStr)] string pszSccFile, out CALPOLESTR pCaStringsOut, out CADWORD pCaFlagsOut);
    }

    [Guid("53544C4D-304B-4D82-AD93-074816C1A0E5"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComVisible(true)]
    public interface IVsSccToolsOptions
    {
        /// <summary>
        /// UnmanagedType.Struct marshals the object as a VARIANT, so only VARIANT-compatible values
        /// can be passed.
        /// </summary>
        [PreserveSig]
        int SetSccToolsOption(SccToolsOptionsEnum sctoOptionToBeSet, [In, MarshalAs(UnmanagedType.Struct)] object varValueToBeSet);
        [PreserveSig]
        int GetSccToolsOption(SccToolsOptionsEnum sctoOptionToBeSet, [MarshalAs(UnmanagedType.Struct)] out object pvarValueToGet);
    }

    [Guid("82871589-D680-4D86-B969-9D1102B00F6F"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVsSelectionEvents
    {
        /// <summary>
        /// Hierarchy and container arguments arrive as raw IntPtr values with no managed wrapper
        /// created and no conversion done by the marshaller; item ids are unsigned.
        /// </summary>
        [PreserveSig]
        int OnSelectionChanged([In] IntPtr pHierOld, [In, ComAliasName("VSITEMID")] uint itemidOld, [In] IntPtr pMISOld, [In] IntPtr pSCOld, [In] IntPtr pHierNew, [In, ComAliasName("VSITEMID")] uint itemidNew, [In] IntPtr pMISNew, [In] IntPtr pSCNew);
        /// <summary>
        /// Both old and new values arrive as VARIANTs converted to managed objects.
        /// </summary>
        [PreserveSig]
        int OnElementValueChanged([In] VSSELELEMID elementid, [In, MarshalAs(UnmanagedType.Struct)] object varValueOld, [In, MarshalAs(UnmanagedType.Struct)] object varValueNew);
        /// <summary>
        /// The cookie identifies which command UI context changed, and fActive is a 4-byte BOOL
        /// giving its new state.
        /// </summary>
        [PreserveSig]
        int OnCmdUIContextChanged([In, ComAliasName("VSCOOKIE")] uint dwCmdUICookie, [In, MarshalAs(UnmanagedType.Bool)] bool fActive);
    }
}
