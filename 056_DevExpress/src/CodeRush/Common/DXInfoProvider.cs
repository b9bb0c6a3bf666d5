using System;
using Microsoft.Win32;

namespace DevExpress.CodeRush.Common {
	/// <summary>
	/// Finds the install folder in the registry, under the product's key for this version
	/// (current user first, then the machine).
	/// </summary>
	public class DXInfoProvider : IDXInfoProvider {
		string GetInstallPath() {
			System.Version version = typeof(DXInfoProvider).Assembly.GetName().Version;
			string keyName = string.Format(@"{0}\{1}.{2}", PathConstants.STR_RegistryRootBase, version.Major, version.Minor);
			foreach (RegistryKey root in new RegistryKey[] { Registry.CurrentUser, Registry.LocalMachine }) {
				using (RegistryKey key = root.OpenSubKey(keyName)) {
					string path = key == null ? null : key.GetValue(PathConstants.STR_InstallFolder) as string;
					if (!string.IsNullOrEmpty(path))
						return path;
				}
			}
			return string.Empty;
		}
		/// <summary>
		/// The contexts the package configuration in the install folder names; null without one.
		/// </summary>
		public string[] GetAutoLoadContexts() {
			DevExpress.CodeRush.VSCore.PackageConfig config = DevExpress.CodeRush.VSCore.PackageConfig.DeSerialize(GetInstallPath());
			return config == null || config.AutoLoadContexts == null ? null : config.AutoLoadContexts.ToArray();
		}
		public bool Valid {
			get { return !string.IsNullOrEmpty(GetInstallPath()); }
		}
	}
}
