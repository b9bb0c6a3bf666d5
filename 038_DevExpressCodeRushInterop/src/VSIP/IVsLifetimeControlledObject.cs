/*
 * Declares a COM interface with one method, SeverReferencesToOwner, whose HRESULT comes back as a
 * plain int because of PreserveSig.
 */
namespace DevExpress.CodeRush.Interop.VSIP {

	using System;
	using System.Runtime;
	using System.Runtime.InteropServices;

	/// <summary>
	/// IVsLifetimeControlledObject
	/// </summary>
	[ComVisible(true), Guid("B3B2E5D4-F03E-4BB9-85F9-61B5F45AC498"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsLifetimeControlledObject {
		[PreserveSig()]
		int SeverReferencesToOwner();
	}
}
