/*
 * Declares an IUnknown-based COM interface that opens and closes a compound view change, each call
 * returning an int HRESULT.
 */
using System;
using System.Runtime.InteropServices;

namespace DevExpress.CodeRush.Interop.VSIP {
	// IVsCompoundViewChange
	[ComVisible(true), Guid("B5C14FF1-8431-458c-BEBC-34C6925D1976"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsCompoundViewChange {
		[PreserveSig]
		int OpenCompoundViewChange();
		[PreserveSig]
		int CloseCompoundViewChange();
	}
}
