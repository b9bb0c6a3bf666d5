/*
 * Declares a COM callback interface that receives a text view on new-view and close-view
 * notifications, each method returning an int HRESULT.
 */
using System;
using System.Runtime.InteropServices;

namespace DevExpress.CodeRush.Interop.VSIP {
	[ComVisible(true), Guid("26ACC7FD-C665-426B-B120-E96762C5DD1A"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsCodeWindowEvents {
		[PreserveSig]
		int OnNewView([In, MarshalAs(UnmanagedType.Interface)] IVsTextView pView);
		[PreserveSig]
		int OnCloseView([In, MarshalAs(UnmanagedType.Interface)] IVsTextView pView);
	}
}
