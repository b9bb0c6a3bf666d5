/*
 * Interop struct that pairs a Guid with an integer id, laid out sequentially with 8-byte packing.
 */
using System;
using System.Runtime.InteropServices;

#pragma warning disable 1591


namespace Microsoft.VisualStudio.Imaging.Interop {
	[StructLayout(LayoutKind.Sequential, Pack = 8)]
	[TypeIdentifier("EC05985A-3DBD-49E4-B02A-8C111AD14285", "Microsoft.VisualStudio.Imaging.Interop.ImageMoniker")]
	public struct ImageMoniker {
		public Guid Guid;
		public int Id;
	}
}
