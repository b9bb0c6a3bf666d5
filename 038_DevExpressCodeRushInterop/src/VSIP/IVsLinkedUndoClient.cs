/*
 * Declares the callback interface passed to AdviseLinkedUndoClient; ComVisible lets a managed
 * class implement it and be called from native code.
 */
namespace DevExpress.CodeRush.Interop.VSIP {

	using System;
	using System.Runtime;
	using System.Runtime.InteropServices;

	/// <summary>
	/// IVsLinkedUndoClient
	/// </summary>
	[ComVisible(true), Guid("33452684-FAB0-4F76-B4E9-19EE0B96B4AD"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsLinkedUndoClient {
		[PreserveSig()]
		int OnInterveningUnitBlockingLinkedUndo();
	}
}
