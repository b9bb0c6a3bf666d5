/*
 * Declares a COM interface for linked undo transactions: OpenLinkedUndo starts one, and
 * CloseLinkedUndo or AbortLinkedUndo ends it. The query methods report state through out
 * parameters, and each method returns its HRESULT as an int.
 */
namespace DevExpress.CodeRush.Interop.VSIP {

	using System;
	using System.Runtime;
	using System.Runtime.InteropServices;

	/// <summary>
	/// IVsLinkedUndoTransactionManager
	/// </summary>
	[ComVisible(true), Guid("F65478CC-96F1-4BA9-9EF9-A575ACB96031"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsLinkedUndoTransactionManager {
		/// <summary>
		/// pszDescription is marshaled as a null-terminated UTF-16 string.
		/// </summary>
		[PreserveSig()]
		int OpenLinkedUndo(uint dwFlags, [MarshalAs(UnmanagedType.LPWStr)] string pszDescription);
		[PreserveSig()]
		int CloseLinkedUndo();
		[PreserveSig()]
		int AbortLinkedUndo();
		[PreserveSig()]
		int IsAborted([Out, MarshalAs(UnmanagedType.Bool)] out bool pfAborted);
		[PreserveSig()]
		int IsStrict([Out, MarshalAs(UnmanagedType.Bool)] out bool pfStrict);
		[PreserveSig()]
		int CountOpenTransactions(out int pCount);
	}
}
