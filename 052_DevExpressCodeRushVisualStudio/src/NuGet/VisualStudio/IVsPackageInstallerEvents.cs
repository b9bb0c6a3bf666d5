/*
 * Interop view of NuGet's PackageInstalled event, which passes package metadata.
 */
using System;
using System.Runtime.InteropServices;

namespace NuGet.VisualStudio
{
	[ComImport, Guid("65E435C1-6970-4BBF-8842-5DBCB0707711"), TypeIdentifier]
    public interface IVsPackageInstallerEvents
    {
        event VsPackageEventHandler PackageInstalled;
    }
}
