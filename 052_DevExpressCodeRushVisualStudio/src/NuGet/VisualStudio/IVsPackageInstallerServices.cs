/*
 * Interop view of NuGet queries that list installed package metadata, either overall or for one
 * project.
 */
using EnvDTE;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace NuGet.VisualStudio
{
	[Guid("B858E847-4920-4313-9D3B-176BB0D2F5C2"), ComImport, TypeIdentifier]
	public interface IVsPackageInstallerServices
	{
		IEnumerable<IVsPackageMetadata> GetInstalledPackages();
		IEnumerable<IVsPackageMetadata> GetInstalledPackages(Project project);
	}
}
