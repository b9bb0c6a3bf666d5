using System;
using System.IO;

namespace DevExpress.CodeRush.Platform {
	/// <summary>Checks of paths that an invalid path answers false to, rather than throwing.</summary>
	public static class FileSystem {
		public static bool FileExists(string path) {
			try {
				return !string.IsNullOrEmpty(path) && File.Exists(path);
			}
			catch (Exception) {
				return false;
			}
		}
		public static bool DirectoryExists(string path) {
			try {
				return !string.IsNullOrEmpty(path) && Directory.Exists(path);
			}
			catch (Exception) {
				return false;
			}
		}
	}
}
