/*
 * Declares the IUnknown-based COM interface of a debugger service. It covers mode queries, event
 * advise and unadvise by cookie, data tips, command status and execution at a text position,
 * launching debug targets, name-based breakpoints, file redirection parsing and
 * edit-while-debugging. Every method returns its HRESULT as an int, so failures appear as return
 * codes, not exceptions.
 */
using System;
using System.Runtime.InteropServices;

namespace DevExpress.CodeRush.Interop.VSIP {
	// IVsDebugger
	[ComVisible(true), Guid("7d960b16-7af8-11d0-8e5e-00a0c911005a"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsDebugger {
		[PreserveSig]
		int GetMode(out DBGMODE pdbgmode);
		/// <summary>
		/// The cookie returned here is the value UnadviseDebuggerEvents takes to detach the same
		/// sink.
		/// </summary>
		[PreserveSig]
		int AdviseDebuggerEvents([MarshalAs(UnmanagedType.IUnknown)] object psink, out uint pdwCookie);
		[PreserveSig]
		int UnadviseDebuggerEvents(uint dwCookie);
		[PreserveSig]
		int GetDataTipValue([MarshalAs(UnmanagedType.Interface)] IVsTextLines pTextBuf, [In, MarshalAs(UnmanagedType.LPArray)] TextSpan[] pTS, [MarshalAs(UnmanagedType.LPWStr)] string pszExpression, [MarshalAs(UnmanagedType.BStr)] out string pbstrValue);
		/// <summary>
		/// SizeParamIndex = 2 tells the marshaler that cCmds, the third parameter, holds the length
		/// of prgCmds. Because prgCmds is In and Out, status written by the callee reaches the
		/// caller's array; pCmdText stays a raw pointer.
		/// </summary>
		[PreserveSig]
		int QueryStatusForTextPos(IntPtr pTextPos, [In] ref Guid pguidCmdGroup, uint cCmds, [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] OLE.OLECMD[] prgCmds, [In, Out, ComAliasName("OLECMDTEXT")] IntPtr pCmdText);
		/// <summary>
		/// pvaIn and pvaOut stay raw pointers, so the caller must prepare and read any argument
		/// data itself.
		/// </summary>
		[PreserveSig]
		int ExecCmdForTextPos(IntPtr pTextPos, [In] ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut);
		[PreserveSig]
		int AdviseDebugEventCallback([MarshalAs(UnmanagedType.IUnknown)] object punkDebuggerEvents);
		[PreserveSig]
		int UnadviseDebugEventCallback([MarshalAs(UnmanagedType.IUnknown)] object punkDebuggerEvents);
		/// <summary>
		/// rgDebugTargetInfo is passed unmarshaled, so the caller lays out the memory it points to.
		/// </summary>
		[PreserveSig]
		int LaunchDebugTargets(uint cTargets, IntPtr rgDebugTargetInfo);
		[PreserveSig]
		int InsertBreakpointByName([In] ref Guid guidLanguage, [MarshalAs(UnmanagedType.LPWStr)] string pszCodeLocationText);
		[PreserveSig]
		int RemoveBreakpointsByName([In] ref Guid guidLanguage, [MarshalAs(UnmanagedType.LPWStr)] string pszCodeLocationText);
		[PreserveSig]
		int ToggleBreakpointByName([In] ref Guid guidLanguage, [MarshalAs(UnmanagedType.LPWStr)] string pszCodeLocationText);
		[PreserveSig]
		int IsBreakpointOnName([In] ref Guid guidLanguage, [MarshalAs(UnmanagedType.LPWStr)] string pszCodeLocationText, [MarshalAs(UnmanagedType.Bool)] out bool pfIsBreakpoint);
		/// <summary>
		/// The three handle outputs come back as raw IntPtr values, and the marshaler takes no
		/// ownership of them.
		/// </summary>
		[PreserveSig]
		int ParseFileRedirection([MarshalAs(UnmanagedType.LPWStr)] string pszArgs, [MarshalAs(UnmanagedType.BStr)] out string pbstrArgsProcessed, out IntPtr phStdInput, out IntPtr phStdOutput, out IntPtr phStdError);
		[PreserveSig]
		int GetENCUpdate([MarshalAs(UnmanagedType.IUnknown)] out object ppUpdate); // IUnknown
		[PreserveSig]
		int AllowEditsWhileDebugging([In] ref Guid guidLanguageService);
	}
}
