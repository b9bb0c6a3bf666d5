/*
 * Defines a one-method COM interface whose SetLineSeparator takes a raw native buffer in lines,
 * with the entry count carried separately in count.
 */
namespace DevExpress.CodeRush.Interop.VSIP {

	using System;
	using System.Runtime;
	using System.Runtime.InteropServices;

	/// <summary>
	/// IVsLineAttributes
	/// </summary>
	[ComVisible(true), Guid("BBB6EAEA-4835-4263-BEDB-2705607803CA"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsLineAttributes {
		[PreserveSig()]
		int SetLineSeparator(IntPtr lines, int count, [MarshalAs(UnmanagedType.Bool)] bool removeAll);
	}
}
