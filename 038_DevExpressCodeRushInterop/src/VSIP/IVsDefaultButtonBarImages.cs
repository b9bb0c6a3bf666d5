/*
 * Declares an IUnknown-based COM interface that reports a button count and an image list, with the
 * image list returned as a raw IntPtr handle.
 */
using System;
using System.Runtime.InteropServices;

namespace DevExpress.CodeRush.Interop.VSIP {
	[ComVisible(true), Guid("73B7DC00-F498-4ABD-AB79-D07AFD52F395"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsDefaultButtonBarImages {
		[PreserveSig]
		int GetButtonCount(out int count);
		[PreserveSig]
		int GetImageList(out IntPtr imageList);
	}
}
