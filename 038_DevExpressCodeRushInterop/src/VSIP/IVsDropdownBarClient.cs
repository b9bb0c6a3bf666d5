/*
 * Declares the client side of a dropdown bar as a COM interface. It receives the bar, supplies
 * combo attributes and the text, font attributes and image index of each entry by combo and index,
 * and is told when an entry is selected or chosen and when a combo gets focus.
 */
using System;
using System.Runtime.InteropServices;

namespace DevExpress.CodeRush.Interop.VSIP {
	// IVsDropdownBarClient
	[ComVisible(true), Guid("AEE77BDD-05C8-4DE1-B48E-1B003F49ACB7"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsDropdownBarClient {
		[PreserveSig]
		int SetDropdownBar([MarshalAs(UnmanagedType.Interface)] IVsDropdownBar dropdownBar);
		/// <summary>
		/// Entries is passed as a raw pointer without marshaling, and the image list comes back as
		/// a raw handle.
		/// </summary>
		[PreserveSig]
		int GetComboAttributes(int combo, IntPtr entries, out vsDropDownEntryType entryType, out IntPtr imageList);
		/// <summary>
		/// Like GetComboTipText, this out string has no MarshalAs, so it uses the default COM
		/// string marshaling, BSTR.
		/// </summary>
		[PreserveSig]
		int GetEntryText(int combo, int index, out string text);
		[PreserveSig]
		int GetEntryAttributes(int combo, int index, out vsDropDownFontAttr attributes);
		[PreserveSig]
		int GetEntryImage(int combo, int index, out int imageIndex);
		[PreserveSig]
		int OnItemSelected(int combo, int index);
		[PreserveSig]
		int OnItemChosen(int combo, int index);
		[PreserveSig]
		int OnComboGetFocus(int combo);
		[PreserveSig]
		int GetComboTipText(int combo, out string text);
	}
}
