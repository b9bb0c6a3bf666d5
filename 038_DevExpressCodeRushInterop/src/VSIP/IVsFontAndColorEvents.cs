/*
 * Declares callbacks a caller implements to hear about font changes, single colorable-item
 * changes, category resets and a final apply. Each callback reports success or failure through its
 * int HRESULT.
 */
namespace DevExpress.CodeRush.Interop.VSIP {
	using System;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

	[Guid("F73E1D1E-3D1B-44F0-B736-D59F960B7F9E"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsFontAndColorEvents {
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int OnFontChanged([In]ref Guid rguidCategory, [In, MarshalAs(UnmanagedType.LPArray)]  FontInfo[] pInfo, [In, MarshalAs(UnmanagedType.LPArray)] LOGFONTW[] pLOGFONT, [In]IntPtr hFont);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int OnItemChanged([In]ref Guid rguidCategory, [In, MarshalAs(UnmanagedType.LPWStr)] string szItem, [In]int iItem, [In, MarshalAs(UnmanagedType.LPArray)] ColorableItemInfo[] pInfo, [In]System.UInt32 crLiteralForeground, [In]System.UInt32 crLiteralBackground);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int OnReset([In]ref Guid rguidCategory);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int OnResetToBaseCategory([In]ref Guid rguidCategory);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int OnApply();
	}
}
