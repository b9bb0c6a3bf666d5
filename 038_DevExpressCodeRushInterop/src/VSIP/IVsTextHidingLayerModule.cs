/*
 * Declares a COM interface whose single call makes the base-buffer span passed by reference
 * visible.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace DevExpress.CodeRush.Interop.VSIP {
	[Guid("1A705427-815C-4DB6-9B5C-6D45CDDDD0C4"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComVisible(true)]
	public interface IVsTextHidingLayerModule {
		[PreserveSig]
		int MakeBaseSpanVisible([In] ref TextSpan pBaseSpan);
	}
}
