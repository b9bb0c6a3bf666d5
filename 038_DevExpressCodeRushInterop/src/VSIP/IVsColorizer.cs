/*
 * Declares an IUnknown-based COM colorizer interface that works one line at a time, taking the
 * line number, length, text and an int state, plus a start state and a state-maintenance flag.
 */
using System;
using System.Runtime.InteropServices;

namespace DevExpress.CodeRush.Interop.VSIP {
	[ComVisible(true), Guid("6698EF11-FF17-441C-8C5D-BC24A339B37D"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsColorizer {
		[PreserveSig]
		int GetStateMaintenanceFlag([MarshalAs(UnmanagedType.Bool)] out bool flag);
		[PreserveSig]
		int GetStartState(out Int32 startState);
		/// <summary>
		/// Attributes is a raw IntPtr, so nothing is copied by the marshaler and the memory behind
		/// it stays with the caller.
		/// </summary>
		[PreserveSig]
		int ColorizeLine(Int32 line, Int32 length, string text, Int32 state, IntPtr attributes);
		[PreserveSig]
		int GetStateAtEndOfLine(Int32 line, Int32 length, string text, Int32 state);
		[PreserveSig]
		void CloseColorizer();
	}
}
