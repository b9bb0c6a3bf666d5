/*
 * Declares an interop struct that pairs a Guid with an integer Id. It uses sequential layout with
 * 8-byte packing and carries a TypeIdentifier attribute for type equivalence.
 */
using System;
using System.Runtime.InteropServices;
namespace Microsoft.VisualStudio.Imaging.Interop {
	[StructLayout(LayoutKind.Sequential, Pack = 8)]
	[TypeIdentifier("EC05985A-3DBD-49E4-B02A-8C111AD14285", "Microsoft.VisualStudio.Imaging.Interop.ImageMoniker")]
	public struct ImageMoniker {
		public Guid Guid;
		public int Id;
	}
}
