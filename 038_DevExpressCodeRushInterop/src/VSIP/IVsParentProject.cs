/*
 * Declares a two-method COM interface, OpenChildren and CloseChildren, each returning its HRESULT
 * as an int because of PreserveSig.
 */
namespace DevExpress.CodeRush.Interop.VSIP {

	using System;
	using System.Runtime;
	using System.Runtime.InteropServices;

	/// <summary>
	/// IVsParentProject
	/// </summary>
	[ComVisible(true), Guid("79001CD1-69C6-45b8-8F7A-DCCCE0469E8D"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsParentProject {
		[PreserveSig()]
		int OpenChildren();
		[PreserveSig()]
		int CloseChildren();
	}
}
