/*
 * Declares a COM interface that yields a name, and a document name with a TextSpan location,
 * through out parameters.
 */
using System;
using System.Runtime.InteropServices;

namespace DevExpress.CodeRush.Interop.VSIP {
	// IVsDebugName
	[ComVisible(true), Guid("0BCE4F72-5889-4733-8605-413C28F5899F"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsDebugName {
		/// <summary>
		/// With no MarshalAs, these out strings use the default COM string marshaling, which is
		/// BSTR.
		/// </summary>
		[PreserveSig]
		int GetName(out string name);
		[PreserveSig]
		int GetLocation(out string documentName, out TextSpan locationSpan);
	}
}
