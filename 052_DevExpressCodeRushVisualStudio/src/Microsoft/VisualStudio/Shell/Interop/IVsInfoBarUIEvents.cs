using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.VisualStudio.Shell.Interop
{
	/// <summary>Provides notifications about events raised from the IVsInfoBarUIElement</summary>
	[Guid("C115D9E6-DB96-42B1-AE1A-71A5E3835D53"), TypeIdentifier, ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsInfoBarUIEvents
	{
		/// <summary>Occurs when the InfoBar is closed</summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void OnClosed([In, MarshalAs(UnmanagedType.Interface)] IVsInfoBarUIElement infoBarUIElement);

		/// <summary>Occurs when an action has been taken</summary>
		/// <param name="infoBarUIElement">The UI element for this event</param>
		/// <param name="actionItem">The action item that was clicked</param>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void OnActionItemClicked([In, MarshalAs(UnmanagedType.Interface)] IVsInfoBarUIElement infoBarUIElement, [In, MarshalAs(UnmanagedType.Interface)] IVsInfoBarActionItem actionItem);
	}
}
