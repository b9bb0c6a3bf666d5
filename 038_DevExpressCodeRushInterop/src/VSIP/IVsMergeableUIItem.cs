/*
 * Reports an item's names, description and merging priority through out parameters; with no
 * MarshalAs, the out strings use COM interop's default BSTR marshaling, which the native side must
 * match.
 */
namespace DevExpress.CodeRush.Interop.VSIP {

	using System;
	using System.Runtime;
	using System.Runtime.InteropServices;

	/// <summary>
	/// IVsMergeableUIItem
	/// </summary>
	[ComVisible(true), Guid("0AE3E015-2900-4DDF-87AF-CC522AE02284"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsMergeableUIItem {
		[PreserveSig()]
		int GetCanonicalName(out string nonLocalizedName);
		[PreserveSig()]
		int GetDisplayName(out string displayName);
		[PreserveSig()]
		int GetMergingPriority(out int priority);
		[PreserveSig()]
		int GetDescription(out string description);
	}
}
