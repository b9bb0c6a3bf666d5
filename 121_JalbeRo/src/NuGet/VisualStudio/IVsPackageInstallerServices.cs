/*
 * Declares NuGet's installed-package queries as a COM-imported interface, either across the
 * solution or for one project.
 */
using System.Runtime.InteropServices;
using System;
using System.Collections.Generic;

namespace NuGet.VisualStudio
{

    [ComImport]
    [Guid("B858E847-4920-4313-9D3B-176BB0D2F5C2")]
    public interface IVsPackageInstallerServices
    {
        IEnumerable<IVsPackageMetadata> GetInstalledPackages();

        IEnumerable<IVsPackageMetadata> GetInstalledPackages(EnvDTE.Project project);

    }


}
