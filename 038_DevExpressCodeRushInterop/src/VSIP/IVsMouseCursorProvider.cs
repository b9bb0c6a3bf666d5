/*
 * Declares a one-method COM interface whose SetMouseCursor returns its HRESULT as an int instead
 * of throwing on failure.
 */
namespace DevExpress.CodeRush.Interop.VSIP {

	using System;
	using System.Runtime;
	using System.Runtime.InteropServices;

	/// <summary>
	/// IVsMouseCursorProvider
	/// </summary>
	[ComVisible(true), Guid("E32F08DB-6364-4276-8EA8-BAA6752F7807"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsMouseCursorProvider {
		[PreserveSig()]
		int SetMouseCursor(int reserved);
	}
}
