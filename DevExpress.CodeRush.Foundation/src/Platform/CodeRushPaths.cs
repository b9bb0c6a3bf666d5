using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;

namespace DevExpress.CodeRush.Platform {
	/// <summary>Paths the engine works with: a path relative to a folder, and the IDE's install folder (Common7\IDE).</summary>
	public static class CodeRushPaths {
		/// <summary>The path with the base folder cut off its start (ignoring case); the path itself when it is not under the folder.</summary>
		public static string GetRelativePath(string basePath, string path) {
			if (string.IsNullOrEmpty(basePath) || string.IsNullOrEmpty(path))
				return path;
			if (!path.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
				return path;
			return path.Substring(basePath.Length).TrimStart('\\', '/');
		}

		static string ReadRegistry(string keyName, string valueName) {
			try {
				using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyName))
					return key?.GetValue(valueName) as string;
			}
			catch (Exception) {
				return null;
			}
		}

		/// <summary>
		/// The IDE's Common7\IDE folder for a version, as its setup registered it (the folder of the running IDE for the
		/// default version); null when it can't be found.
		/// </summary>
		public static string GetVSInstallPath(VisualStudioVersions version) {
			string path = null;
			switch (version) {
				case VisualStudioVersions.VS2013Express:
					path = ReadRegistry(@"SOFTWARE\Microsoft\WDExpress\12.0", "InstallDir");
					break;
				case VisualStudioVersions.VS14:
					path = ReadRegistry(@"SOFTWARE\Microsoft\VisualStudio\14.0", "InstallDir");
					break;
				case VisualStudioVersions.VS15:
					string root = ReadRegistry(@"SOFTWARE\Microsoft\VisualStudio\SxS\VS7", "15.0");
					if (!string.IsNullOrEmpty(root))
						path = Path.Combine(root, @"Common7\IDE");
					break;
				default:
					string fileName = Process.GetCurrentProcess().MainModule?.FileName;
					if (fileName != null && Path.GetFileName(fileName).Equals("devenv.exe", StringComparison.OrdinalIgnoreCase))
						path = Path.GetDirectoryName(fileName);
					break;
			}
			return string.IsNullOrEmpty(path) ? null : path.TrimEnd('\\', '/');
		}
	}
}
