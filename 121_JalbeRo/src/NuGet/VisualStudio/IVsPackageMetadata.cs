using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace NuGet.VisualStudio
{

    /// <summary>
    /// For a ComImport interface the Guid and the declared member order must match the package
    /// manager's definition. Reordering members breaks every call.
    /// </summary>
    [ComImport]
    [Guid("8B3C4B38-632E-436C-8934-4669C6118845")]
    public interface IVsPackageMetadata
    {
        /// <summary>
        /// The ID of the NuGet package.
        /// </summary>
        string Id { get; }
        /// <summary>
        /// The Title of the package.
        /// </summary>
        string Title { get; }
        /// <summary>
        /// The Description of the package
        /// </summary>
        string Description { get; }
        IEnumerable<string> Authors { get; }
        /// <summary>
        /// The Path to the package installation.
        /// </summary>
        string InstallPath { get; }
        /// <summary>
        /// The Version of the package, converted to a formatted string.
        /// </summary>
        string VersionString { get; }
    }

}
