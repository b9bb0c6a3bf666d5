/*
 * Declares the Microsoft Active Accessibility COM interface so managed code can read and drive
 * accessible UI objects through the standard IAccessible contract. Because the interface is dual,
 * its declared member order fixes the vtable slots, and each DispId matches the standard
 * accessibility dispatch id for late-bound calls. Most calls take an optional varChild VARIANT
 * that picks either the object itself (child id 0) or one of its simple children. Results come
 * back through out parameters while each method returns its HRESULT.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DevExpress.CodeRush.Win32.Interfaces
{
    /// <summary>
    /// The GUID must stay the registered IAccessible interface id, or QueryInterface for this
    /// interface fails.
    /// </summary>
    [Guid("618736e0-3c3d-11cf-810c-00aa00389b71")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAccessible
    {
        /// <summary>
        /// PreserveSig hands back the raw HRESULT as an int instead of throwing, so callers must
        /// check for failure or S_FALSE before using any out value.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [DispId(-5000)]
        int accParent([MarshalAs(UnmanagedType.IDispatch)] out object ppdispParent);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [DispId(-5001)]
        int accChildCount(out int pcountChildren);
        /// <summary>
        /// Simple children have no IDispatch of their own, so ppdispChild can come back empty with
        /// a success code; callers then query the parent with the child id.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [DispId(-5002)]
        int accChild([In, MarshalAs(UnmanagedType.Struct)] object varChild, [MarshalAs(UnmanagedType.IDispatch)] out object ppdispChild);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [DispId(-5003)]
        int accName([In, MarshalAs(UnmanagedType.Struct), Optional] object varChild, [MarshalAs(UnmanagedType.BStr)] out string pszName);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [DispId(-5004)]
        int accValue([In, MarshalAs(UnmanagedType.Struct), Optional] object varChild, [MarshalAs(UnmanagedType.BStr)] out string pszValue);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [DispId(-5005)]
        int accDescription([In, MarshalAs(UnmanagedType.Struct), Optional] object varChild, [MarshalAs(UnmanagedType.BStr)] out string pszDescription);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [DispId(-5006)]
        int accRole([In, MarshalAs(UnmanagedType.Struct), Optional] object varChild, [MarshalAs(UnmanagedType.Struct)] out object pvarRole);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [DispId(-5007)]
        int accState([In, MarshalAs(UnmanagedType.Struct), Optional] object varChild, [MarshalAs(UnmanagedType.Struct)] out object pvarState);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [DispId(-5008)]
        int accHelp([In, MarshalAs(UnmanagedType.Struct), Optional] object varChild, [MarshalAs(UnmanagedType.BStr)] out string pszHelp);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [DispId(-5009)]
        int accHelpTopic([MarshalAs(UnmanagedType.BStr)] out string pszHelpFile, [In, MarshalAs(UnmanagedType.Struct), Optional] object varChild, out int pidTopic);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [DispId(-5010)]
        int accKeyboardShortcut([In, MarshalAs(UnmanagedType.Struct), Optional] object varChild, [MarshalAs(UnmanagedType.BStr)] out string pszKeyboardShortcut);
        /// <summary>
        /// The VARIANT may hold nothing, a child id or an IDispatch, so callers must check its type
        /// before casting.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [DispId(-5011)]
        int accFocus([MarshalAs(UnmanagedType.Struct)] out object pvarChild);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [DispId(-5012)]
        int accSelection([MarshalAs(UnmanagedType.Struct)] out object pvarChildren);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [DispId(-5013)]
        int accDefaultAction([In, MarshalAs(UnmanagedType.Struct), Optional] object varChild, [MarshalAs(UnmanagedType.BStr)] out string pszDefaultAction);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [DispId(-5014)]
        int accSelect([In] int flagsSelect, [In, MarshalAs(UnmanagedType.Struct), Optional] object varChild);
        /// <summary>
        /// The rectangle is in screen coordinates, given as a left/top origin plus a width and
        /// height rather than right and bottom edges.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [DispId(-5015)]
        int accLocation(out int pxLeft, out int pyTop, out int pcxWidth, out int pcyHeight, [In, MarshalAs(UnmanagedType.Struct), Optional] object varChild);
        /// <summary>
        /// navDir is a navigation-direction constant; the end point comes back as either a child id
        /// or an IDispatch inside pvarEndUpAt.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [DispId(-5016)]
        int accNavigate([In] int navDir, [In, MarshalAs(UnmanagedType.Struct), Optional] object varStart, [MarshalAs(UnmanagedType.Struct)] out object pvarEndUpAt);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [DispId(-5017)]
        int accHitTest([In] int xLeft, [In] int yTop, [MarshalAs(UnmanagedType.Struct)] out object pvarChild);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [DispId(-5018)]
        int accDoDefaultAction([In, MarshalAs(UnmanagedType.Struct), Optional] object varChild);
        /// <summary>
        /// This overload reuses the getter's DispId because it is the property setter; it must stay
        /// after accDoDefaultAction to keep its vtable slot.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [DispId(-5003)]
        int accName([In, MarshalAs(UnmanagedType.Struct), Optional] object varChild, [In, MarshalAs(UnmanagedType.BStr)] string szName);
        /// <summary>
        /// Setter for accValue, sharing DispId -5004 with the getter and taking the last vtable
        /// slot.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [DispId(-5004)]
        int accValue([In, MarshalAs(UnmanagedType.Struct), Optional] object varChild, [In, MarshalAs(UnmanagedType.BStr)] string szValue);
    }

}
