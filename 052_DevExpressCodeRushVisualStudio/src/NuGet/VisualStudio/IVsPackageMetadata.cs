/*
 * Interop view of installed package metadata: its id and install path.
 */
using System;
using System.Runtime.InteropServices;

namespace NuGet.VisualStudio
{
	[Guid("8B3C4B38-632E-436C-8934-4669C6118845"), ComImport, TypeIdentifier]
    public interface IVsPackageMetadata
    {
        string Id { get; }
        string InstallPath { get; }
    }
}
