/*
 * Returns a category's defaults object, keyed by category GUID, as a raw interface pointer; the
 * caller owns that reference and must release it.
 */
namespace DevExpress.CodeRush.Interop.VSIP {
	using System;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

	[Guid("3448FF72-B072-435E-9059-29D89C0A3CD0"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsFontAndColorDefaultsProvider {
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetObject([In]ref Guid rguidCategory, out IntPtr ppObj);
	}
}
