/*
 * Defines a COM interface whose AddOutlineRegions takes a raw native buffer of regions, with count
 * giving how many entries it holds.
 */
namespace DevExpress.CodeRush.Interop.VSIP {

	using System;
	using System.Runtime;
	using System.Runtime.InteropServices;

	/// <summary>
	/// IVsOutliningSession
	/// </summary>
	[Guid("9A436975-A86A-4459-A350-B05604B53309")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsOutliningSession {
		[PreserveSig()]
		int AddOutlineRegions(vsAddOutlineRegionFlags flags, int count, IntPtr outlineRegions);
	}
}
