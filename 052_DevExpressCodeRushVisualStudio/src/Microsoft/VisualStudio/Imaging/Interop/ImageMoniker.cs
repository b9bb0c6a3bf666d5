/*
 * Interop struct naming an image by GUID plus integer id, laid out sequentially and
 * type-equivalent through TypeIdentifier.
 */
using System;
using System.Runtime.InteropServices;

namespace Microsoft.VisualStudio.Imaging.Interop
{
	[StructLayout(LayoutKind.Sequential, Pack = 8), TypeIdentifier("EC05985A-3DBD-49E4-B02A-8C111AD14285", "Microsoft.VisualStudio.Imaging.Interop.ImageMoniker")]
	public struct ImageMoniker
	{
		public Guid Guid;
		public int Id;
	}
}
