using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DevExpress.CodeRush.Interop.VSIP
{
	// IVsTextImageEvents
	// This interface is the event firing mechanism for VsTextLines buffers. See
	// the wiki page "Text buffer events" for details about the functions in this
	// interface.
	[ComVisible(true), 
	Guid("B1ADB4FC-562F-43E6-8A91-CD2CFFA2B377"), 
	InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsTextImageEvents
	{
		/// <summary>
		/// PreserveSig on a void method means no HRESULT is passed back to the caller, so an
		/// exception thrown here is not reported as a failure code. The three addresses give the
		/// start of the change, the old end and the new end.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		void OnTextChange(ref TextAddress start, ref TextAddress end, ref TextAddress newEnd);
	}
}
