/*
 * Declares the COM interface for a single synthetic region, the object IVsSyntheticTextClient
 * receives in its region callbacks. Its members read and set the region's text, its anchor in the
 * base buffer and an int of client data, and check validity. It also returns the text layer, span
 * and text image that the region belongs to.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace DevExpress.CodeRush.Interop.VSIP {
    [Guid("B9C97AB2-2A37-4134-93E9-C3014F364AA8"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComVisible(true)]
    public interface IVsSyntheticRegion {
        [PreserveSig]
        int GetMarkerType(out int markerType);
        [PreserveSig]
        int GetBehavior(out int behavior);
        /// <summary>
        /// Without MarshalAs, a string in a COM interface method marshals as a BSTR by default.
        /// </summary>
        [PreserveSig]
        int GetText(out string text);
        [PreserveSig]
        int SetText(string text);
        /// <summary>
        /// The anchor is a line and character index pair, read through two out values and set as
        /// the same pair.
        /// </summary>
        [PreserveSig]
        int GetBaseBufferAnchor(out int anchorLine, out int anchorIndex);
        [PreserveSig]
        int SetBaseBufferAnchor(int anchorLine, int anchorIndex);
        [PreserveSig]
        int GetClientData(out int data);
        [PreserveSig]
        int SetClientData(int data);
        [PreserveSig]
        int Invalidate(vsChangeSyntheticRegionFlags flags);
        /// <summary>
        /// MarshalAs Bool converts the native 4-byte BOOL into a managed bool.
        /// </summary>
        [PreserveSig]
        int IsValid([MarshalAs(UnmanagedType.Bool)] out bool valid);
        /// <summary>
        /// Layer and image are returned through out parameters.
        /// </summary>
        [PreserveSig]
        int GetTextLayer([MarshalAs(UnmanagedType.Interface)] out IVsTextLayer layer);
        [PreserveSig]
        int GetSyntheticLayerSpan(out TextSpan span);
        [PreserveSig]
        int GetTextImage([MarshalAs(UnmanagedType.Interface)] out IVsTextImage image);
    }
}
