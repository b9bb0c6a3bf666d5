/*
 * Declares an IUnknown-based COM sink that receives commit-gesture flags and a request to flush a
 * commit event; both methods return nothing.
 */
using System;
using System.Runtime.InteropServices;

namespace DevExpress.CodeRush.Interop.VSIP {
	// IVsCommitGestureSink
	[ComVisible(true), Guid("957970B0-71E1-11d3-AFF1-00105A9991EF"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsCommitGestureSink {
		[PreserveSig]
		void OnCommitGesture(vsChangeCommitGestureFlags flags);
		[PreserveSig]
		void FlushCommitEventIfCurrentClusterIsOutermost();
	}
}
