/*
 * Read-only NuGet package details: id, title, version string, authors, description and install
 * path.
 */
using System.Collections.Generic;

namespace DevExpress.CodeRush.Core.NuGet {
  public interface IPackageMetadata {
    IEnumerable<string> Authors { get; }
    string Description { get; }
    string Id { get; }
    string InstallPath { get; }
    string Title { get; }
    string VersionString { get; }
  }
}
