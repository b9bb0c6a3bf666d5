/*
 * Describes a group of categories through a count, a name, a priority and a category GUID for each
 * index. Every value comes back through an out parameter beside an int HRESULT.
 */
namespace DevExpress.CodeRush.Interop.VSIP {
	using System;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

	[Guid("1D42A4C9-57DE-4D3E-8010-485ADFC1E95B"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsFontAndColorGroup {
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetCount(out int pnCategories);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetPriority(out System.UInt16 pPriority);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetGroupName([MarshalAs(UnmanagedType.BStr)]out string pbstrName);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetCategory([In]int iCategory, out Guid pguidCategory);
	}
}
