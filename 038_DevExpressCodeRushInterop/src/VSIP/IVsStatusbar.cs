/*
 * Declares the COM status bar interface for managed callers. Because it derives from IUnknown
 * only, each method maps to a native vtable slot in declaration order, so members must not be
 * reordered. PreserveSig on every method hands back the raw HRESULT as an int instead of throwing,
 * so callers must check each result.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
namespace DevExpress.CodeRush.Interop.VSIP {
	[Guid("DC0AF70E-5097-4DD3-9983-5A98C3A19942")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[ComVisible(true)]
	public interface IVsStatusbar {
		[PreserveSig]
		int Clear();
        [PreserveSig]
		int SetText([MarshalAs(UnmanagedType.LPWStr)] string pszText);
        [PreserveSig]
		int Progress(ref uint pdwCookie, int fInProgress, [MarshalAs(UnmanagedType.LPWStr)] string pwszLabel, uint nComplete, uint nTotal);
        /// <summary>
        /// UnmanagedType.Struct on an object parameter marshals it as a VARIANT, which lets this
        /// and the setters below accept values of any type.
        /// </summary>
        [PreserveSig]
		int Animation(int fOnOff, [MarshalAs(UnmanagedType.Struct)] [In] ref object pvIcon);
        [PreserveSig]
		int SetSelMode([MarshalAs(UnmanagedType.Struct)] [In] ref object pvSelMode);
        [PreserveSig]
		int SetInsMode([MarshalAs(UnmanagedType.Struct)] [In] ref object pvInsMode);
        [PreserveSig]
		int SetLineChar([MarshalAs(UnmanagedType.Struct)] [In] ref object pvLine, [MarshalAs(UnmanagedType.Struct)] [In] ref object pvChar);
        [PreserveSig]
		int SetXYWH([MarshalAs(UnmanagedType.Struct)] [In] ref object pvX, [MarshalAs(UnmanagedType.Struct)] [In] ref object pvY, [MarshalAs(UnmanagedType.Struct)] [In] ref object pvW, [MarshalAs(UnmanagedType.Struct)] [In] ref object pvH);
        [PreserveSig]
		int SetLineColChar([MarshalAs(UnmanagedType.Struct)] [In] ref object pvLine, [MarshalAs(UnmanagedType.Struct)] [In] ref object pvCol, [MarshalAs(UnmanagedType.Struct)] [In] ref object pvChar);
        [PreserveSig]
		int IsCurrentUser([MarshalAs(UnmanagedType.Interface)] IVsStatusbarUser pUser, ref int pfCurrent);
        [PreserveSig]
		int SetColorText([MarshalAs(UnmanagedType.LPWStr)] string pszText, uint crForeColor, uint crBackColor);
        [PreserveSig]
		int GetText([MarshalAs(UnmanagedType.BStr)]out string pszText);
        [PreserveSig]
		int FreezeOutput(int fFreeze);
        [PreserveSig]
		int IsFrozen(out int pfFrozen);
        [PreserveSig]
		int GetFreezeCount(out int plCount);
	}
}
