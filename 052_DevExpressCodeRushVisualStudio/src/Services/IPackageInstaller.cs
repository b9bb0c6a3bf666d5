using System;
using System.Collections.Generic;
using System.Windows;

namespace DevExpress.CodeRush.Services {
	/// <summary>
	/// Finds the folder of a tool package (the first provider, in order, that knows an existing one), else lets the user
	/// install it or say where it is in a dialog of the providers that can.
	/// </summary>
	public interface IPackageInstaller {
		IEnumerable<IPackageInstallerProvider> OrderedProviders { get; }
		string GetPathToPackage(string packageId, string projectFilePath = null, string fileName = null);
		string InstallPackage(string packageId, string projectFullPath = null);
		string GetOrInstallPackage(string phantomId, string projectFullPath = null, string fileName = null);
	}

	/// <summary>One way to get a package: a package manager, or a folder the user names.</summary>
	public interface IPackageInstallerProvider {
		string Name { get; }
		string Description { get; }
		bool CanInstallPackage(string packageId);
		/// <summary>The package's folder (null or empty when the provider knows none).</summary>
		string GetPathToPackage(string packageId, string projectFilePath = null, string fileName = null);
		/// <summary>Installs the package for the project and gives its folder.</summary>
		string InstallPackage(string packageId, string projectFullPath = null, OutputLogger outputLogger = null);
	}

	/// <summary>A provider that shows its own panel in the installer's dialog.</summary>
	public interface IHasCustomPresenter {
		FrameworkElement GetPresenter();
	}

	/// <summary>Where a provider writes the output of an install (no provider in the build writes one: each is handed null).</summary>
	public class OutputLogger {
	}

	public static class PackageInstallerHelper {
		/// <summary>The description of the Node.js package manager's provider.</summary>
		public const string NodejsDescription = "Node.js";
	}

	public static class NodeJsHelper {
		/// <summary>Whether two package ids name one package: package ids are compared ignoring case.</summary>
		public static bool IsPackagesIds(string id, string otherId) {
			if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(otherId))
				return false;
			return string.Equals(id, otherId, StringComparison.OrdinalIgnoreCase);
		}
	}
}
