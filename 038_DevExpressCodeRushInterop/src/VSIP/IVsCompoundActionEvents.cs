/*
 * Declares an IUnknown-based COM callback with two void notifications: one raised before an action
 * and one raised when an action is aborted.
 */
using System;
using System.Runtime.InteropServices;

namespace DevExpress.CodeRush.Interop.VSIP {
	[ComVisible(true), Guid("29B88B8E-BC39-45AE-ACAB-0C670E49BCC2"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsCompoundActionEvents {
		[PreserveSig]
		void OnBeforeAction();
		[PreserveSig]
		void OnAbortAction();
	}
}
