using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace DevExpress.CodeRush.Package.Restorer {
	/// <summary>
	/// Finds the copies of the package installed beside this one: the IDE installs each extension in
	/// a folder of its own under one extensions folder, so a copy is a sibling folder that holds the
	/// package's assembly.
	/// </summary>
	public class PackageChecker {
		readonly string packageFolder;
		readonly string packageFileName;

		public PackageChecker() {
			string location = typeof(PackageChecker).Assembly.Location;
			packageFolder = Path.GetDirectoryName(location);
			packageFileName = Path.GetFileName(location);
		}

		IEnumerable<string> GetPackageFolders() {
			string extensionsFolder = Path.GetDirectoryName(packageFolder);
			if (string.IsNullOrEmpty(extensionsFolder) || !Directory.Exists(extensionsFolder))
				return new string[] { packageFolder };
			return Directory.GetDirectories(extensionsFolder).Where(folder => File.Exists(Path.Combine(folder, packageFileName)));
		}

		static Version GetVersion(string folder, string fileName) {
			try {
				return AssemblyName.GetAssemblyName(Path.Combine(folder, fileName)).Version;
			}
			catch (Exception) {
				return new Version();
			}
		}

		public bool HasMultiplePackages() {
			return GetPackageFolders().Skip(1).Any();
		}

		/// <summary>The folder of the copy with the highest version; null when none is found.</summary>
		public string GetLatestVersionPath() {
			return GetPackageFolders().OrderByDescending(folder => GetVersion(folder, packageFileName)).FirstOrDefault();
		}
	}
}
