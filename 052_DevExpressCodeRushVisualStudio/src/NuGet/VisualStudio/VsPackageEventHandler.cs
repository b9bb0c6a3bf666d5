/*
 * Delegate, type-equivalent through TypeIdentifier, that receives an installed package's metadata.
 */
using System.Runtime.InteropServices;

namespace NuGet.VisualStudio
{
	[TypeIdentifier("228F7591-2777-47D7-B81D-FEADFC71CEB5", "NuGet.VisualStudio.VsPackageEventHandler")]
    public delegate void VsPackageEventHandler(IVsPackageMetadata metadata);
}
