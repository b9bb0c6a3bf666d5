/*
 * Declares a one-method COM interface that takes a text buffer and an IVsOutliningSession, whose
 * AddOutlineRegions accepts the regions to add.
 */
namespace DevExpress.CodeRush.Interop.VSIP {

	using System;
	using System.Runtime;
	using System.Runtime.InteropServices;

	/// <summary>
	/// IVsOutliningCapableLanguage
	/// </summary>
	[ComVisible(true), Guid("B97D5C98-0507-40FA-BF89-CE4F73EBA651"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsOutliningCapableLanguage {
		[PreserveSig()]
		int CollapseToDefinitions([MarshalAs(UnmanagedType.Interface)] IVsTextLines textLines, [MarshalAs(UnmanagedType.Interface)] IVsOutliningSession session);
	}
}
