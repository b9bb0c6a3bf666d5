/*
 * Interop struct pairing an image catalog GUID with an image id, matched to the same-named COM
 * type through its TypeIdentifier.
 */
namespace Microsoft.VisualStudio.Imaging.Interop {
    using System;
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    [TypeIdentifier("EC05985A-3DBD-49E4-B02A-8C111AD14285", "Microsoft.VisualStudio.Imaging.Interop.ImageMoniker")]
    public struct ImageMoniker {
        public Guid Guid;
        public int Id;
    }
}
