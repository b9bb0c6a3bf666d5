using System;
using System.Diagnostics;
using System.IO;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Services;

namespace DevExpress.CodeRush.VisualStudio {
	/// <summary>
	/// The Node.js package manager as a package installer provider (for NpmService, which adds its
	/// panel, and PackageInstaller, which finds it by its description): a package is the folder node_modules/&lt;id&gt; of the
	/// file's or project's folder or of a folder above it, where node resolves it; installing runs "npm install &lt;id&gt;"
	/// in the project's folder.
	/// </summary>
	public class NpmServiceBase : IPackageInstallerProvider, IHasOrder {
		public string Name { get { return "npm"; } }
		public string Description { get { return PackageInstallerHelper.NodejsDescription; } }
		/// <summary>Tried after a folder the user chose (0), before NuGet (20).</summary>
		public int Order { get { return 10; } }

		public bool CanInstallPackage(string packageId) {
			return !string.IsNullOrEmpty(packageId);
		}
		static string GetStartFolder(string projectFilePath, string fileName) {
			string path = !string.IsNullOrEmpty(fileName) ? fileName : projectFilePath;
			if (string.IsNullOrEmpty(path))
				return null;
			return Directory.Exists(path) ? path : Path.GetDirectoryName(path);
		}
		public string GetPathToPackage(string packageId, string projectFilePath = null, string fileName = null) {
			if (string.IsNullOrEmpty(packageId))
				return null;
			for (string folder = GetStartFolder(projectFilePath, fileName); !string.IsNullOrEmpty(folder); folder = Path.GetDirectoryName(folder)) {
				string candidate = Path.Combine(folder, "node_modules", packageId);
				if (Directory.Exists(candidate))
					return candidate;
			}
			return null;
		}
		/// <summary>The package's folder once npm has installed it; null for an empty id, no project folder, or when npm can't be run.</summary>
		public string InstallPackage(string packageId, string projectFullPath = null, OutputLogger outputLogger = null) {
			string folder = GetStartFolder(projectFullPath, null);
			if (string.IsNullOrEmpty(packageId) || string.IsNullOrEmpty(folder))
				return null;
			bool windows = Environment.OSVersion.Platform == PlatformID.Win32NT;
			var startInfo = new ProcessStartInfo(windows ? "cmd.exe" : "npm", (windows ? "/c npm " : "") + "install " + packageId) {
				WorkingDirectory = folder,
				UseShellExecute = false,
				CreateNoWindow = true
			};
			try {
				using (Process process = Process.Start(startInfo)) {
					process.WaitForExit();
				}
			}
			catch (Exception) {
				return null;
			}
			return GetPathToPackage(packageId, projectFullPath);
		}
	}
}
