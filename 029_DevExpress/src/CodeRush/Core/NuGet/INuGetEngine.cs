/*
 * Lists installed NuGet packages' metadata, either overall or for one DTE project.
 */
using EnvDTE;
using System.Collections.Generic;

namespace DevExpress.CodeRush.Core.NuGet {
  public interface INuGetEngine {
    IEnumerable<IPackageMetadata> GetInstalledPackages();
    IEnumerable<IPackageMetadata> GetInstalledPackages(EnvDTE.Project project);
  }
}
