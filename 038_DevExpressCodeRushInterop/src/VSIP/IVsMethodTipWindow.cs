/*
 * Declares a COM interface for a method tip window, extending IVsTipWindow, with sizing, painting,
 * message handling and a SetMethodData call that hands the window an IVsMethodData object.
 */
namespace DevExpress.CodeRush.Interop.VSIP {

	using System;
	using System.Runtime;
	using System.Runtime.InteropServices;


	/// <summary>
	/// IVsMethodTipWindow
	/// </summary>
	[ComVisible(true), Guid("794767F6-538A-4CD3-B29E-6C76C79A7C9C"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsMethodTipWindow : IVsTipWindow {
		[PreserveSig()]
		int GetContextStream(out int position, out int length);
		/// <summary>
		/// Because RECT and TIPSIZEDATA are marshaled as LPArray, a caller can pass one-element
		/// arrays and get each struct filled in through a pointer.
		/// </summary>
		[PreserveSig()]
		int GetSizePreferences([Out, MarshalAs(UnmanagedType.LPArray)] RECT[] prcContextBounds, [Out, MarshalAs(UnmanagedType.LPArray)] TIPSIZEDATA[] pSizeData);
		[PreserveSig()]
		int Paint(IntPtr hdc, [In, MarshalAs(UnmanagedType.LPArray)] RECT[] prc);
		[PreserveSig()]
		void Dismiss();
		/// <summary>
		/// Using IntPtr for the handle and message parameters keeps them pointer-sized in both
		/// 32-bit and 64-bit processes.
		/// </summary>
		[PreserveSig()]
		int WndProc(IntPtr hwnd, uint msg, IntPtr wParam, IntPtr lParam);
		[PreserveSig()]
		int SetMethodData([MarshalAs(UnmanagedType.Interface)] IVsMethodData methodData);
	}
}
