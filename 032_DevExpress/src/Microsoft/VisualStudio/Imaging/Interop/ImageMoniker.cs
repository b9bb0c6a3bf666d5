/*
 * Interop value type that pairs a Guid with an integer Id to name an image, laid out sequentially
 * with 8-byte packing to match the native layout; TypeIdentifier makes it type-equivalent to the
 * embedded interop type of the same name.
 */
using System;
using System.Runtime.InteropServices;

namespace Microsoft.VisualStudio.Imaging.Interop
{
    [TypeIdentifier("EC05985A-3DBD-49E4-B02A-8C111AD14285", "Microsoft.VisualStudio.Imaging.Interop.ImageMoniker")]
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct ImageMoniker
    {
        public Guid Guid;
        public int Id;
    }
}
