/*
 * Declares COM interfaces, one struct and several enums so managed code can call into, and be
 * called from, the native Visual Studio shell through vtable-based interop. Each interface is
 * IUnknown-based with a fixed IID. Every method keeps its native signature through PreserveSig, so
 * callers get the HRESULT back as an int and must check it themselves; no exception is thrown for
 * them. The Enum* interfaces share one pattern: Next fills a caller-allocated array with up to
 * celt items and reports how many it filled, Skip and Reset move the position, and Clone returns
 * another enumerator of the same interface.
 */
namespace DevExpress.CodeRush.Interop.VSIP
{
    using Microsoft.VisualStudio.OLE.Interop;
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The Guid is the IID the native object answers to in QueryInterface, so changing it makes
    /// casts from a COM object fail. InterfaceIsIUnknown means only the three IUnknown slots come
    /// before these methods, so declaration order here is the vtable slot order and must not be
    /// rearranged.
    /// </summary>
    [Guid("F8FCBB30-C06A-11d2-936C-D714766E8B50"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComVisible(true)]
    public interface IEnumFindTargets
    {
        /// <summary>
        /// SizeParamIndex=0 tells the marshaler the array length is celt. The caller allocates
        /// rgTargets with at least celt entries and reads only the first pCeltFetched of them. For
        /// example, celt 10 with 3 targets left gives pCeltFetched 3, and entries 3 to 9 stay
        /// unused.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Next([In] uint celt, [Out, MarshalAs(UnmanagedType.LPArray, ArraySubType=UnmanagedType.Interface, SizeParamIndex=0)] IVsFindTarget[] rgTargets, out uint pCeltFetched);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Skip([In] uint celt);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Reset();
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Clone([MarshalAs(UnmanagedType.Interface)] out IEnumFindTargets ppEnum);
    }

    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComVisible(true), Guid("BEC77711-2DF9-44d7-B478-A453C2E8A134")]
    public interface IEnumHierarchies
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Next([In] uint celt, [Out, MarshalAs(UnmanagedType.LPArray, ArraySubType=UnmanagedType.Interface, SizeParamIndex=0)] IVsHierarchy[] rgelt, out uint pceltFetched);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Skip([In] uint celt);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Reset();
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Clone([MarshalAs(UnmanagedType.Interface)] out IEnumHierarchies ppenum);
    }

    [Guid("9673A35F-C03A-438d-BD7E-27D9E28AC184"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IEnumPackages
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Next([In] uint celt, [Out, MarshalAs(UnmanagedType.LPArray, ArraySubType=UnmanagedType.Interface, SizeParamIndex=0)] IVsPackage[] rgelt, out uint pceltFetched);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Skip([In] uint celt);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Reset();
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Clone([MarshalAs(UnmanagedType.Interface)] out IEnumPackages ppenum);
    }

    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComVisible(true), Guid("D5C658C5-59A1-414f-AF5E-E72E83377EAE")]
    public interface IEnumRunningDocuments
    {
        /// <summary>
        /// The elements are blittable uint values rather than interface pointers, so no
        /// ArraySubType is needed; SizeParamIndex still sizes the array by celt.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Next([In] uint celt, [Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex=0)] uint[] rgelt, out uint pceltFetched);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Skip([In] uint celt);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Reset();
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Clone([MarshalAs(UnmanagedType.Interface)] out IEnumRunningDocuments ppenum);
    }

    [ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("5303CCDE-D37A-445B-88A1-A71742F66345")]
    public interface IEnumToolboxItems
    {
        /// <summary>
        /// IDataObject is fully qualified so it resolves to the OLE interop type, and each element
        /// is marshaled as an interface pointer.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Next([In] uint celt, [Out, MarshalAs(UnmanagedType.LPArray, ArraySubType=UnmanagedType.Interface, SizeParamIndex=0)] Microsoft.VisualStudio.OLE.Interop.IDataObject[] rgelt, out uint pceltFetched);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Skip([In] uint celt);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Reset();
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Clone([MarshalAs(UnmanagedType.Interface)] out IEnumToolboxItems ppenum);
    }

    [ComVisible(true), Guid("CC81495D-3C2B-4B1E-82CE-965EA5FCA2A0"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IEnumToolboxTabs
    {
        /// <summary>
        /// Each tab comes back as a BSTR, which the marshaler converts into a managed string
        /// element.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Next([In] uint celt, [Out, MarshalAs(UnmanagedType.LPArray, ArraySubType=UnmanagedType.BStr, SizeParamIndex=0)] string[] rgelt, out uint pceltFetched);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Skip([In] uint celt);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Reset();
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Clone([MarshalAs(UnmanagedType.Interface)] out IEnumToolboxTabs ppenum);
    }

    [Guid("8C453B03-8907-435b-96D7-573C40948F5C"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IEnumWindowFrames
    {
        /// <summary>
        /// Unlike the other enumerators here, celt and pceltFetched are int, so counts are signed
        /// on the managed side. Skip still takes a uint.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Next([In] int celt, [Out, MarshalAs(UnmanagedType.LPArray, ArraySubType=UnmanagedType.Interface, SizeParamIndex=0)] IVsWindowFrame[] rgelt, out int pceltFetched);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Skip([In] uint celt);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Reset();
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Clone([MarshalAs(UnmanagedType.Interface)] out IEnumWindowFrames ppenum);
    }

    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComVisible(true), Guid("6D5140D3-7436-11CE-8034-00AA006009FA")]
    public interface ILocalRegistry
    {
        /// <summary>
        /// punkOuter is the outer unknown for aggregation, and IntPtr.Zero means no aggregation.
        /// The object comes back as a raw interface pointer in ppvObj rather than a wrapped object.
        /// The caller owns that reference and must convert and release it.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int CreateInstance([In] Guid clsid, [In] IntPtr punkOuter, [In] ref Guid riid, [In] Microsoft.VisualStudio.OLE.Interop.CLSCTX dwFlags, out IntPtr ppvObj);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetTypeLibOfClsid([In] Guid clsid, out IntPtr pptlib);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetClassObjectOfClsid([In] Guid clsid, [In] Microsoft.VisualStudio.OLE.Interop.CLSCTX dwFlags, [In] IntPtr lpReserved, [In] ref Guid riid, out IntPtr ppvClassObject);
    }

    /// <summary>
    /// A managed interface does not carry its base's vtable slots to COM, so the three
    /// ILocalRegistry methods are redeclared first in base order. Without them,
    /// GetLocalRegistryRoot would occupy CreateInstance's slot.
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("77BB19B0-0462-11D1-AAF6-00A0C9055A90"), ComVisible(true)]
    public interface ILocalRegistry2 : ILocalRegistry
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int CreateInstance([In] Guid clsid, [In] IntPtr punkOuter, [In] ref Guid riid, [In] Microsoft.VisualStudio.OLE.Interop.CLSCTX dwFlags, out IntPtr ppvObj);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetTypeLibOfClsid([In] Guid clsid, out IntPtr pptlib);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetClassObjectOfClsid([In] Guid clsid, [In] Microsoft.VisualStudio.OLE.Interop.CLSCTX dwFlags, [In] IntPtr lpReserved, [In] ref Guid riid, out IntPtr ppvClassObject);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetLocalRegistryRoot([MarshalAs(UnmanagedType.BStr)] out string pbstrRoot);
    }

    /// <summary>
    /// All four inherited methods are repeated in their base order, so CreateManagedInstance and
    /// GetClassObjectOfManagedClass fall into the slots after GetLocalRegistryRoot.
    /// </summary>
    [ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("1B01F13F-ABEE-4761-91AF-76CE6B4C9E7A")]
    public interface ILocalRegistry3 : ILocalRegistry2, ILocalRegistry
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int CreateInstance([In] Guid clsid, [In] IntPtr punkOuter, [In] ref Guid riid, [In] Microsoft.VisualStudio.OLE.Interop.CLSCTX dwFlags, out IntPtr ppvObj);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetTypeLibOfClsid([In] Guid clsid, out IntPtr pptlib);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetClassObjectOfClsid([In] Guid clsid, [In] Microsoft.VisualStudio.OLE.Interop.CLSCTX dwFlags, [In] IntPtr lpReserved, [In] ref Guid riid, out IntPtr ppvClassObject);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetLocalRegistryRoot([MarshalAs(UnmanagedType.BStr)] out string pbstrRoot);
        /// <summary>
        /// Like the other creation calls, the result is returned as an IntPtr interface pointer for
        /// riid, and the HRESULT is the return value.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int CreateManagedInstance([In] string codeBase, [In] string assemblyName, [In] string typeName, [In] ref Guid riid, out IntPtr ppvObj);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetClassObjectOfManagedClass([In] string codeBase, [In] string assemblyName, [In] string typeName, [In] ref Guid riid, out IntPtr ppvClassObject);
    }

    /// <summary>
    /// C# structs default to sequential layout, so the declaration order of these fields is the
    /// native layout. Each f-prefixed flag is a 32-bit uint rather than a bool, so it occupies four
    /// bytes.
    /// </summary>
    public struct INITVIEW
    {
        public uint fVirtualSpace;
        public uint fStreamSelMode;
        public uint fOvertype;
        public uint fVisibleWhitespace;
        public uint fWidgetMargin;
        public uint fSelectionMargin;
        public uint fDragDropMove;
        public uint fHotURLs;
        /// <summary>
        /// An EnvDTE enum field, marshaled as its underlying integer value.
        /// </summary>
        public global::EnvDTE.vsIndentStyle IndentStyle;
    }

    /// <summary>
    /// The explicit numbers are the values exchanged with native code, so members must keep them
    /// even if they are renamed or reordered.
    /// </summary>
    public enum HIDDEN_REGION_BEHAVIOR
    {
        hrbClientControlled = 0,
        hrbEditorControlled = 1
    }

    /// <summary>
    /// A number outside 0 to 6 still casts to this enum without error, so a switch over it needs a
    /// default case.
    /// </summary>
    public enum HIDDEN_REGION_EVENT
    {
        hreRegionDeleted = 0,
        hreRegionResurrected = 1,
        hreRegionReloaded = 2,
        hreBeforeRegionExpanded = 3,
        hreAfterRegionExpanded = 4,
        hreBeforeRegionCollapsed = 5,
        hreAfterRegionCollapsed = 6
    }

    public enum HIDDEN_REGION_STATE
    {
        hrsDefault = 0,
        hrsExpanded = 1
    }

    public enum HIDDEN_REGION_TYPE
    {
        hrtConcealed = 0,
        hrtCollapsible = 1
    }

    [Guid("CB728B20-F786-11ce-92AD-00AA00A74CD0"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IProfferService
    {
        /// <summary>
        /// ProfferService hands back a uint cookie, and RevokeService takes that same cookie to
        /// withdraw the registration, so the cookie must be kept until revocation.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int ProfferService([In] ref Guid rguidService, [MarshalAs(UnmanagedType.Interface)] DevExpress.CodeRush.Interop.OLE.IServiceProvider psp, out uint pdwCookie);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int RevokeService(uint dwCookie);
    }

    [ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("6d5140c6-7436-11ce-8034-00aa006009fa")]
    public interface ISelectionContainer
    {
        /// <summary>
        /// CountObjects gives the number of objects for dwFlags, and GetObjects is then called with
        /// an array of that length. Here SizeParamIndex=1 points at cObjects rather than at the
        /// first parameter, and each element arrives as an IUnknown wrapped in an object.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int CountObjects([In] uint dwFlags, out uint pc);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetObjects([In] uint dwFlags, [In] uint cObjects, [Out, MarshalAs(UnmanagedType.LPArray, ArraySubType=UnmanagedType.IUnknown, SizeParamIndex=1)] object[] apUnkObjects);
        /// <summary>
        /// SizeParamIndex=0 ties the length of apUnkSelect to cSelect, so the array must hold at
        /// least cSelect entries.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int SelectObjects([In] uint cSelect, [In, MarshalAs(UnmanagedType.LPArray, ArraySubType=UnmanagedType.IUnknown, SizeParamIndex=0)] object[] apUnkSelect, [In] uint dwFlags);
    }

    [Guid("2C2EA031-02BE-11d1-8C85-00C04FC2AA89"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IUIHostLocale
    {
        /// <summary>
        /// This method carries both PreserveSig and MethodImpl(PreserveSig), and either alone keeps
        /// the HRESULT as the int return.
        /// </summary>
        [PreserveSig, MethodImpl(MethodImplOptions.PreserveSig)]
        int GetUILocale(out uint plcid);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetDialogFont(out LOGFONTW plogfont);
    }

    /// <summary>
    /// GetUILocale and GetDialogFont are repeated so the IUIHostLocale slots come first and the
    /// four new methods follow them in order.
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("2C2EA032-02BE-11d1-8C85-00C04FC2AA89"), ComVisible(true)]
    public interface IUIHostLocale2 : IUIHostLocale
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetUILocale(out uint plcid);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetDialogFont(out LOGFONTW plogfont);
        [PreserveSig, MethodImpl(MethodImplOptions.PreserveSig)]
        int LoadUILibrary([In, MarshalAs(UnmanagedType.LPWStr)] string lpstrPath, [In, MarshalAs(UnmanagedType.LPWStr)] string lpstrDllName, [In] uint dwExFlags, [Out] IntPtr phinstOut);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int MungeDialogFont([In] uint dwSize, [In] IntPtr pDlgTemplate, out IntPtr ppDlgTemplateOut);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int LoadDialog([In] IntPtr hMod, [In] uint dwDlgResId, out IntPtr ppDlgTemplate);
        /// <summary>
        /// The resulting file name comes back as a BSTR converted to a managed string, while both
        /// inputs are passed as null-terminated wide strings.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetUILibraryFileName([In, MarshalAs(UnmanagedType.LPWStr)] string lpstrPath, [In, MarshalAs(UnmanagedType.LPWStr)] string lpstrDllName, [MarshalAs(UnmanagedType.BStr)] out string pbstrOut);
    }
}
