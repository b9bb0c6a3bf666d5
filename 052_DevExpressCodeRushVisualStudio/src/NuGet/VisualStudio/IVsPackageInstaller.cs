/*
 * Interop view of NuGet's call that installs a package id and version from a source into a
 * project.
 */
using EnvDTE;
using System;
using System.Runtime.InteropServices;

namespace NuGet.VisualStudio
{
	[Guid("4F3B122B-A53B-432C-8D85-0FAFB8BE4FF4"), ComImport, TypeIdentifier]
	public interface IVsPackageInstaller
	{
		void InstallPackage(string source, Project project, string packageId, string version, bool ignoreDependencies);
	}
}
