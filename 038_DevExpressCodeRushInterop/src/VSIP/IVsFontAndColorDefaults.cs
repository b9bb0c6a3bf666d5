/*
 * Declares the COM vtable for reading a font-and-color category's defaults: its flags, priority,
 * name, base category, font, and its items by index or by name. PreserveSig leaves each result as
 * an int HRESULT rather than an exception.
 */
namespace DevExpress.CodeRush.Interop.VSIP {
	using System;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

	[Guid("5FA2AC9A-3BEF-423A-8B5E-6645811BFB6B"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsFontAndColorDefaults {
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetFlags(out uint dwFlags);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetPriority(out System.UInt16 pPriority);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetCategoryName([MarshalAs(UnmanagedType.BStr)]out string pbstrName);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetBaseCategory(out Guid pguidBase);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetFont([Out, MarshalAs(UnmanagedType.LPArray)]FontInfo[] pInfo);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetItemCount(out int pcItems);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetItem([In]int iItem, [Out, MarshalAs(UnmanagedType.LPArray)]AllColorableItemInfo[] pInfo);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetItemByName([In, MarshalAs(UnmanagedType.LPWStr)]string szItem, [Out, MarshalAs(UnmanagedType.LPArray)]AllColorableItemInfo[] pInfo);
	}
}
