/*
 * Reads a multi-item selection through COM; the count from GetSelectionInfo can size the array
 * passed to GetSelectedItems.
 */
namespace DevExpress.CodeRush.Interop.VSIP {

	using System;
	using System.Runtime;
	using System.Runtime.InteropServices;

	/// <summary>
	/// IVsMultiItemSelect
	/// </summary>
	[ComVisible(true), Guid("96973FC6-C2E4-4CB9-8BAF-7F7CD6DBC604"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsMultiItemSelect {
		[PreserveSig()]
		int GetSelectionInfo(out uint pcItems, [MarshalAs(UnmanagedType.Bool)] out bool pfSingleHierarchy);
		/// <summary>
		/// SizeParamIndex=1 points at cItems, so with cItems 3 the marshaler copies three
		/// VSITEMSELECTION entries back into rgItemSel.
		/// </summary>
		[PreserveSig()]
		int GetSelectedItems([In] VSGSIFLAGS grfGSI, [In] uint cItems, [Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex=1)] VSITEMSELECTION[] rgItemSel);
	}
}
