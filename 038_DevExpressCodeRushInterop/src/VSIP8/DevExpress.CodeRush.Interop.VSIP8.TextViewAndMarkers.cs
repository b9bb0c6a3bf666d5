/*
 * Declares managed views of native text-editor COM interfaces, enums and structs, so managed code
 * can call them or implement them for smart tags, text markers and text views. None of it has
 * behavior of its own. Each interface maps its methods onto a native vtable, each enum supplies
 * the integer codes passed across that boundary, and the structs fix how data is laid out when
 * marshaled. The interfaces refer to each other and to the structs: for example,
 * IVsTextViewEx.UpdateSmartTagWindow takes an IVsSmartTagTipWindow, and
 * IVsSmartTagTipWindow.GetSizePreferences fills SMARTTAGSIZEDATA. Because the native side reads
 * raw numbers and slots, declaration order and explicit values are the contract.
 */
namespace DevExpress.CodeRush.Interop.VSIP8 {
    using System.Runtime.InteropServices;
    using System;


    /// <summary>
    /// Sequential layout with 4-byte packing fixes the native layout, capping field alignment at 4
    /// bytes; wrapping the single SIZE field lets it travel as an element of an LPArray out
    /// parameter.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct SMARTTAGSIZEDATA {
        public SIZE size;
    }
    
    /// <summary>
    /// Implicit values 0, 1 and 2 in declaration order; inserting a member before CD_LINECOLOR
    /// would shift its code.
    /// </summary>
    public enum VSCOLORDATA {
        
        CD_FOREGROUND,
        
        CD_BACKGROUND,
        
        CD_LINECOLOR,
    }

    /// <summary>
    /// Each member is a distinct bit (1, 2, 4, 8, 16), so they can be OR-ed; for example,
    /// UTW_CONTENTCHANGED | UTW_DISMISS gives 6. Without [Flags], ToString on such a combination
    /// prints the number rather than the names.
    /// </summary>
    public enum TipWindowFlags2 {
        
        UTW_CONTEXTCHANGED = 1,
        
        UTW_CONTENTCHANGED = 2,
        
        UTW_DISMISS = 4,
        
        UTW_TIMER = 8,
        
        UTW_EXPANDED = 16,

    }
    
    /// <summary>
    /// InterfaceIsIUnknown makes the runtime call these methods by vtable slot in declaration order
    /// after the three IUnknown methods, so reordering, inserting or removing a method sends calls
    /// to the wrong native function; the Guid must match the native interface ID for QueryInterface
    /// to succeed.
    /// </summary>
    [Guid("E2DECE2A-3A77-4fd3-A4B2-FA5EC4EA41D9"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVsSmartTagTipWindow {
        
        /// <summary>
        /// PreserveSig hands back the native HRESULT as the int result instead of turning failures
        /// into exceptions, so callers must check it themselves; the out values carry a position
        /// and a length.
        /// </summary>
        [PreserveSig()]
        int GetContextStream(out int piPos, out int piLength);

        /// <summary>
        /// Both arrays are Out LPArrays, so the caller allocates them with room for what the native
        /// side writes, such as new RECT[1], and reads the results from them after the call.
        /// </summary>
        [return: MarshalAs(UnmanagedType.I4)]
        [PreserveSig()]
        int GetSizePreferences([Out(), MarshalAs(UnmanagedType.LPArray)] RECT[] prcCtxBounds, [Out(), MarshalAs(UnmanagedType.LPArray)] SMARTTAGSIZEDATA[] pSizeData);

        /// <summary>
        /// The device context handle and both colors cross as raw values; fSel is marshaled as a
        /// 4-byte Win32 BOOL.
        /// </summary>
        [return: MarshalAs(UnmanagedType.I4)]
        [PreserveSig()]
        int Paint([In()] IntPtr hdc, [In(), MarshalAs(UnmanagedType.LPArray)] RECT[] prc, [In()] uint pColor, [In()] uint pColorText, [In(), MarshalAs(UnmanagedType.Bool)] bool fSel);

        [PreserveSig()]
        void Dismiss();

        /// <summary>
        /// Window-procedure shape: a handle, a message number and two pointer-sized parameters,
        /// returning a pointer-sized result whose width follows the process bitness.
        /// </summary>
        [PreserveSig()]
        IntPtr WndProc([In()] IntPtr hwnd, [In()] uint iMsg, [In()] IntPtr wParam, [In()] IntPtr lParam);

        [return: MarshalAs(UnmanagedType.I4)]
        [PreserveSig()]
        int SetSmartTagData([In(), MarshalAs(UnmanagedType.Interface)] IVsSmartTagData pSmartTagData);
    }

    /// <summary>
    /// Implicit values run from LI_NONE = 0 to LI_SMARTTAGEPHEMSIDE = 8; the native side reads the
    /// numbers, so new members belong at the end.
    /// </summary>
    public enum LINESTYLE2 {
        
        LI_NONE,
        
        LI_SOLID,
        
        LI_SQUIGGLY,
        
        LI_HATCH,
        
        LI_DOTTED,
        
        LI_SMARTTAGFACT,
        
        LI_SMARTTAGFACTSIDE,
        
        LI_SMARTTAGEPHEM,
        
        LI_SMARTTAGEPHEMSIDE,
    }

    /// <summary>
    /// ST_DEFAULTIMAGE = 0, ST_ERROR = 1, ST_REFACTOR = 2.
    /// </summary>
    public enum ST_IMAGEINDEX {
        
        ST_DEFAULTIMAGE,
        
        ST_ERROR,
        
        ST_REFACTOR,
    }
    
    /// <summary>
    /// Values count up from 0 except where set explicitly: MARKER_LIST_LOCATION = 9 and
    /// DEF_MARKER_COUNT = 10. MARKER_IDENTERROR and MARKER_SYNTAXERROR are aliases for 4, so
    /// Enum.GetName of 4 may return any of the three names.
    /// </summary>
    public enum MARKERTYPE2 {

        MARKER_INVISIBLE,

        MARKER_READONLY,

        MARKER_SHORTCUT,

        MARKER_BOOKMARK,

        MARKER_COMPILE_ERROR,

        MARKER_CODESENSE_ERROR,

        MARKER_OTHER_ERROR,

        MARKER_REGION_COLLAPSED,

        MARKER_REGION_EXPANDED,

        MARKER_LIST_LOCATION,

        DEF_MARKER_COUNT,

        MARKER_IDENTERROR = MARKER_COMPILE_ERROR,

        MARKER_SYNTAXERROR = MARKER_COMPILE_ERROR,

        /// <summary>
        /// Set explicitly to 11, so 10 belongs to DEF_MARKER_COUNT alone; the explicit value also
        /// keeps this member from following the alias and becoming 5, which would collide with
        /// MARKER_CODESENSE_ERROR.
        /// </summary>
        MARKER_WARNING = DEF_MARKER_COUNT + 1,

        MARKER_SPAN_MAPPING,

        MARKER_REGION_COLLAPSED_NOGLYPH,

        MARKER_REGION_EXPANDED_NOGLYPH,

        MARKER_EXSTENCIL,

        MARKER_EXSTENCIL_SELECTED,

        MARKER_SMARTTAG_NONVIS,

        MARKER_SMARTTAG_VIS,

        MARKER_TRACK_NONSAVE,

        MARKER_TRACK_SAVE,

        MARKER_BOOKMARK_DISABLED,

        MARKER_TRACK_PLACEHOLDER,

        MARKER_SMARTTAG_FACTOID,

        MARKER_SMARTTAG_EPHEMERAL,

        MARKER_BRACE_MATCHING,

        MARKER_EXSTENCIL_ENDMARKER,

        MARKER_CODEDEFWIN_BACKGROUND,

        MARKER_CODEDEFWIN_SELECTION,

        MARKER_HIGHLIGHT_PATH,

        MARKER_BRACE_MATCHING_BOLD,

        MARKER_REFACTORING_BACKGROUND,

        MARKER_EXSTENCIL_DEPFIELD,

        MARKER_REFACTORING_FIELD,

        MARKER_REFACTORING_DEPFIELD,

        /// <summary>
        /// Counting on from MARKER_WARNING = 11, this member ends at 35, one past
        /// MARKER_REFACTORING_DEPFIELD = 34; any member inserted earlier shifts every later code.
        /// </summary>
        DEF_MARKER_COUNT_NEW,
    }
    
    /// <summary>
    /// The client data is a pointer-sized IntPtr, 4 or 8 bytes by process bitness; both methods
    /// report their outcome as an HRESULT int.
    /// </summary>
    [Guid("1C31EE6E-FC66-4FC8-8CC5-6A4134369F4E"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVsTextLineMarkerEx {

        [return: MarshalAs(UnmanagedType.I4)]
        [PreserveSig()]
        int GetClientData(out IntPtr pdwData);

        [return: MarshalAs(UnmanagedType.I4)]
        [PreserveSig()]
        int SetClientData([In()] IntPtr dwData);
    }

    /// <summary>
    /// Single-bit flags combined with |, for example MB_LINESPAN | MB_MULTILINESPAN = 9. MB_DEFAULT
    /// is 0, so it means no flag is set, and HasFlag(MB_DEFAULT) is true for every value.
    /// </summary>
    [Flags]
    public enum MARKERBEHAVIORFLAGS2 {

        MB_DEFAULT = 0,

        MB_LINESPAN = 1,

        MB_LEFTEDGE_LEFTTRACK = 2,
        
        MB_RIGHTEDGE_RIGHTTRACK = 4,
        
        MB_MULTILINESPAN = 8,
        
        MB_DONT_DELETE_IF_ZEROLEN = 16,
        
        MB_INHERIT_FOREGROUND = 32,
        
        MB_INHERIT_BACKGROUND = 64,
        
        MB_VIEW_SPECIFIC = 128,
        
        MB_TRACK_EDIT_ON_RELOAD = 256,
    }

    /// <summary>
    /// Each member is one bit, from 1 (bit 0) up to 524288 (bit 19), so any combination fits in an
    /// int; for example, MV_GLYPH | MV_TIP_FOR_GLYPH = 33.
    /// </summary>
    [Flags]
    public enum MARKERVISUAL2 {
        
        MV_GLYPH = 1,
        
        MV_COLOR_ALWAYS = 2,
        
        MV_COLOR_LINE_IF_NO_MARGIN = 4,
        
        MV_LINE = 8,
        
        MV_TIP_FOR_BODY = 16,
        
        MV_TIP_FOR_GLYPH = 32,
        
        MV_SEL_MARGIN_GLYPH = 64,

        MV_FORCE_INVISIBLE = 128,
        
        MV_BORDER = 256,

        MV_GLYPH_HOVER_CURSOR = 512,
        
        MV_DRAGGABLE_GLYPH = 1024,
        
        MV_MULTILINE_GLYPH = 2048,
        
        MV_CONTEXT_CONTRIBUTION_FOR_BODY = 4096,
        
        MV_COLOR_SPAN_IF_ZERO_LENGTH = 8192,
        
        MV_SMARTTAG = 16384,
        
        MV_TRACK = 32768,
        
        MV_ROUNDEDBORDER = 65536,

        MV_BOLDTEXT = 131072,

        MV_DISALLOWBGCHANGE = 262144,

        MV_DISALLOWFGCHANGE = 524288,
    }
    
    /// <summary>
    /// Buffer, view and marker types from Microsoft.VisualStudio.TextManager.Interop pass as
    /// interface pointers; fShowUI is a 4-byte BOOL.
    /// </summary>
    [Guid("BA48A96D-40E9-4723-BDD8-B99072A1A426"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVsTextMarkerClientEx {

        [return: MarshalAs(UnmanagedType.I4)]
        [PreserveSig()]
        int MarkerInvalidated([MarshalAs(UnmanagedType.Interface)] Microsoft.VisualStudio.TextManager.Interop.IVsTextLines pBuffer, [MarshalAs(UnmanagedType.Interface)] Microsoft.VisualStudio.TextManager.Interop.IVsTextMarker pMarker);

        [return: MarshalAs(UnmanagedType.I4)]
        [PreserveSig()]
        int OnHoverOverMarker([MarshalAs(UnmanagedType.Interface)] Microsoft.VisualStudio.TextManager.Interop.IVsTextView pView, [MarshalAs(UnmanagedType.Interface)] Microsoft.VisualStudio.TextManager.Interop.IVsTextMarker pMarker, [MarshalAs(UnmanagedType.Bool)] bool fShowUI);
    }
    
    /// <summary>
    /// With a single method, its vtable slot is the first one after IUnknown's three.
    /// </summary>
    [Guid("C4B874D3-1491-4f13-8B9E-17249EC4902B"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVsTextMarkerClientAdvanced {
        
        [return: MarshalAs(UnmanagedType.I4)]
        [PreserveSig()]
        int OnMarkerTextChanged([In()] [MarshalAs(UnmanagedType.Interface)] Microsoft.VisualStudio.TextManager.Interop.IVsTextMarker pMarker);
    }
    
    /// <summary>
    /// Methods are bound by vtable slot in this order, as for the other IUnknown interfaces here,
    /// so members must not be reordered.
    /// </summary>
    [Guid("EAF1EA5B-EB6D-4852-9D87-666E09BC4BEE"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVsTextViewEx {
        
        [return: MarshalAs(UnmanagedType.I4)]
        [PreserveSig()]
        int SetHoverWaitTimer();

        [return: MarshalAs(UnmanagedType.I4)]
        [PreserveSig()]
        int PersistOutliningState();

        [return: MarshalAs(UnmanagedType.I4)]
        [PreserveSig()]
        int UpdateSmartTagWindow([In(), MarshalAs(UnmanagedType.Interface)] IVsSmartTagTipWindow pSmartTagWnd, [In] uint dwFlags);

        [return: MarshalAs(UnmanagedType.I4)]
        [PreserveSig()]
        int GetSmartTagRect([Out(), MarshalAs(UnmanagedType.LPArray)] RECT[] rcSmartTag);

        /// <summary>
        /// Takes a completion set from the sibling VSIP namespace rather than this one; both
        /// strings are marshaled as BSTRs, and the insertion UI comes back through the out
        /// interface pointer.
        /// </summary>
        [return: MarshalAs(UnmanagedType.I4)]
        [PreserveSig()]
        int InvokeInsertionUI([In(), MarshalAs(UnmanagedType.Interface)] DevExpress.CodeRush.Interop.VSIP.IVsCompletionSet pCompSet, [In(), MarshalAs(UnmanagedType.BStr)] string bstrPrefixText, [In(), MarshalAs(UnmanagedType.BStr)] string bstrCompletionChar, [MarshalAs(UnmanagedType.Interface)] out IVsInsertionUI pInsertionUI);

        /// <summary>
        /// The frame comes back as a bare IUnknown object, so the caller casts it to the interface
        /// it needs.
        /// </summary>
        [return: MarshalAs(UnmanagedType.I4)]
        [PreserveSig()]
        int GetWindowFrame([MarshalAs(UnmanagedType.IUnknown)] out object ppFrame);

        [return: MarshalAs(UnmanagedType.I4)]
        [PreserveSig()]
        int IsCompletorWindowActive();

        /// <summary>
        /// Takes a line and a display column, and returns the character there plus the start and
        /// end columns of its cluster.
        /// </summary>
        [return: MarshalAs(UnmanagedType.I4)]
        [PreserveSig()]
        int GetClusterRange([In] int iLine, [In] int iDisplayCol, out int picCharacter, out int piStartCol, out int piEndCol);

        /// <summary>
        /// The count tells the native side how many array elements to read, so it must not exceed
        /// the array's length.
        /// </summary>
        [return: MarshalAs(UnmanagedType.I4)]
        [PreserveSig()]
        int SetIgnoreMarkerTypes([In] int iCountMarkerTypes, [In(), MarshalAs(UnmanagedType.LPArray)] uint[] rgIgnoreMarkerTypes);

        /// <summary>
        /// Same count-plus-array shape as SetIgnoreMarkerTypes, but with an unsigned count; the
        /// same length rule applies.
        /// </summary>
        [return: MarshalAs(UnmanagedType.I4)]
        [PreserveSig()]
        int AppendViewOnlyMarkerTypes([In] uint iCountViewMarkerOnly, [In(), MarshalAs(UnmanagedType.LPArray)] uint[] rgViewMarkerOnly);

        [return: MarshalAs(UnmanagedType.I4)]
        [PreserveSig()]
        int RemoveViewOnlyMarkerTypes([In] uint iCountViewMarkerOnly, [In(), MarshalAs(UnmanagedType.LPArray)] uint[] rgViewMarkerOnly);

        [return: MarshalAs(UnmanagedType.I4)]
        [PreserveSig()]
        int SetBackgroundColorIndex([In] int iBackgroundIndex);

        [return: MarshalAs(UnmanagedType.I4)]
        [PreserveSig()]
        int IsExpansionUIActive();

        [return: MarshalAs(UnmanagedType.I4)]
        [PreserveSig()]
        int IsReadOnly();
    }
    
    /// <summary>
    /// Flags: mdtStrict | mdtGlobal = 3, and mdtDefault = 0 means neither is set.
    /// </summary>
    [Flags()]
    public enum LinkedTransactionFlags2 {
        
        mdtDefault = 0,
        
        mdtStrict = 1,
        
        mdtGlobal = 2,
    }
    
    /// <summary>
    /// Values run downward from -9000 with one gap: -9039 is followed by -9041, so -9040 has no
    /// name. VSSPROPID_LAST (-9000) and VSSPROPID_FIRST (-9050) duplicate the end members, so LAST
    /// is the numerically largest. A range test therefore reads FIRST &lt;= id &amp;&amp; id &lt;=
    /// LAST: -9020 passes, -9051 fails, and -9040 passes despite having no member.
    /// </summary>
    public enum VSSPROPID2 {
        
        VSSPROPID_LAST = -9000,
        
        // Beginning of property IDs to be defined for VS Studio
        VSSPROPID_StartupDir = -9000,
        
        VSSPROPID_MDIState = -9001,
        
        VSSPROPID_VirtualRegistryRoot = -9002,
        
        VSSPROPID_OpenFileFilter = -9003,
        
        VSSPROPID_FindInFilesFilter = -9004,
        
        VSSPROPID_AddExistItemFilter = -9005,
        
        VSSPROPID_IsInOfficeMode = -9006,
        
        VSSPROPID_InstallDirectory = -9007,
        
        VSSPROPID_PreBuildRunPreview = -9008,
        
        VSSPROPID_IsComplexScriptAvail = -9009,
        
        VSSPROPID_hinstComplexScript = -9010,
        
        VSSPROPID_hinstMSO = -9011,
        
        VSSPROPID_ViewSourceMode = -9012,
        
        VSSPROPID_RecordState = -9013,
        
        VSSPROPID_Zombie = -9014,
        
        VSSPROPID_AnimationsOn = -9015,
        
        VSSPROPID_ProcessingPendingMessageFilterMsg = -9016,
        
        VSSPROPID_IsInteractive = -9017,
        
        VSSPROPID_DetectFileChanges = -9018,
        
        VSSPROPID_OpenFromCurrDocDir = -9019,
        
        VSSPROPID_ReloadChangedFiles = -9020,
        
        VSSPROPID_AppDataDir = -9021,
        
        VSSPROPID_IsInCommandLineMode = -9022,
        
        VSSPROPID_ShowOutputPaneOnBuildBegin = -9023,
        
        VSSPROPID_ShowTasklistOnBuildEnd = -9024,
        
        VSSPROPID_hmsoinstMSO = -9025,
        
        VSSPROPID_ShowMiscFilesProject = -9026,
        
        VSSPROPID_ObjectMgrTypesImgList = -9027,
        
        VSSPROPID_SCCGlyphsImgList = -9028,
        
        VSSPROPID_SuppressMessageFilterBusyDialog = -9029,
        
        VSSPROPID_VisualStudioProjDir = -9030,
        
        VSSPROPID_PreBuildRunPreviewSaveOpts = -9031,
        
        VSSPROPID_SccProviderChanged = -9032,
        
        VSSPROPID_MainWindowSize = -9033,
        
        VSSPROPID_MainWindowPos = -9034,
        
        VSSPROPID_IsAcademic = -9035,
        
        VSSPROPID_IsAppThemed = -9036,
        
        VSSPROPID_VisualStudioDir = -9037,
        
        VSSPROPID_VsTemplateUserZipProjectFolder = -9038,
        
        VSSPROPID_VsTemplateUserZipItemFolder = -9039,
        
        VSSPROPID_InstallRootDir = -9041,
        
        VSSPROPID_SolutionExplorerSortingEnabled = -9042,
        
        VSSPROPID_BuildOutOfDateProjects = -9043,
        
        VSSPROPID_RunAfterBuildErrors = -9044,
        
        VSSPROPID_MainWindowVisibility = -9045,
        
        VSSPROPID_SKUEdition = -9046,
        
        VSSPROPID_SubSKUEdition = -9047,
        
        VSSPROPID_WaitingForSecondKeyChord = -9048,
        
        VSSPROPID_SqmRegistryRoot = -9049,
        
        VSSPROPID_AutohideToolFrame = -9050,

        // end of Visual Studio .net Property Ids
        VSSPROPID_FIRST = -9050,
    }

    /// <summary>
    /// There is no StructLayout attribute, but C# structs get sequential layout by default, so the
    /// four fields keep this order when marshaled; each string is passed as a BSTR.
    /// </summary>
    public struct VsExpansion
    {
        [MarshalAs(UnmanagedType.BStr)] private string path;
        [MarshalAs(UnmanagedType.BStr)] private string title;
        [MarshalAs(UnmanagedType.BStr)] private string shortcut;
        [MarshalAs(UnmanagedType.BStr)] private string description;
    }
}
