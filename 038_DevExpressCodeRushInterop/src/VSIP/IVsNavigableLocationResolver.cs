/*
 * Resolves a text span in an IVsTextLines buffer to display text and to a path; baseSpan goes by
 * ref, so the TextSpan struct is passed through a pointer.
 */
namespace DevExpress.CodeRush.Interop.VSIP {

	using System;
	using System.Runtime;
	using System.Runtime.InteropServices;

	/// <summary>
	/// IVsNavigableLocationResolver
	/// </summary>
	[ComVisible(true), Guid("82D04B51-1626-43AA-B57F-9B23D4280333"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsNavigableLocationResolver {
		[PreserveSig()]
		int GetDisplayText(int reserved, ref TextSpan baseSpan, [MarshalAs(UnmanagedType.Interface)] IVsTextLines buffer, out vsNavigableLocationResolverFlags flags, out string displayText);
		/// <summary>
		/// Here displayText comes before flags, the reverse of GetDisplayText, and the out order
		/// must follow the native signature exactly.
		/// </summary>
		[PreserveSig()]
		int GetPathFromLocation(int reserved, ref TextSpan baseSpan, [MarshalAs(UnmanagedType.Interface)] IVsTextLines buffer, out string displayText, out vsNavigableLocationResolverFlags flags, out string path);
	}
}
