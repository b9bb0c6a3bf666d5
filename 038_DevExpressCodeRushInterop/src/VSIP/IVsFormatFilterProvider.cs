/*
 * Declares a provider that returns a format filter list, the format index matching a file name,
 * and a message for an invalid encoding.
 */
namespace DevExpress.CodeRush.Interop.VSIP {
	using System;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

	[Guid("181237A7-4861-4D6C-8CA1-8A004BEA2E8E"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsFormatFilterProvider {
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetFormatFilterList(out string filterList);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int CurFileExtensionFormat(string fileName, out int externalIndex);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int QueryInvalidEncoding(vsTextFileFormat format, out string message);
	}
}
