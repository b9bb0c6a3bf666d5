/*
 * Declares a COM interface that shows or closes a document lock holder, passing FRAMECLOSE save
 * options on close and returning int HRESULTs.
 */
using System;
using System.Runtime.InteropServices;

namespace DevExpress.CodeRush.Interop.VSIP {
	// IVsDocumentLockHolder
	[ComVisible(true), Guid("685933F2-C1AD-4540-A15A-D3F977A81AF7"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsDocumentLockHolder {
		[PreserveSig]
		int ShowDocumentHolder();
		[PreserveSig]
		int CloseDocumentHolder([In] FRAMECLOSE dwSaveOptions);
	}
}
