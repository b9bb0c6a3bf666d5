using System;
using Microsoft.Win32;

namespace DevExpress.CodeRush.Platform {
	/// <summary>
	/// The engine's access to the registry, by full key names that begin with the hive ("HKEY_CURRENT_USER\Software\...").
	/// </summary>
	public static class RegistrySystem {
		sealed class RegistryService : IRegistryService {
			public object ReadValue(string keyName, string valueName, object defaultValue) {
				// Registry.GetValue answers null when the key is missing, and the default when only the value is.
				return Registry.GetValue(keyName, valueName, defaultValue) ?? defaultValue;
			}
		}
		static readonly IRegistryService registryService = new RegistryService();

		public static IRegistryService GetRegistryService() {
			return registryService;
		}
		/// <summary>Reads a value of the key as text; false (and null) when the key or the value is missing.</summary>
		public static bool ReadStringValue(string keyName, string valueName, out string value) {
			value = Registry.GetValue(keyName, valueName, null)?.ToString();
			return value != null;
		}
		/// <summary>Writes the values (names and values pairwise) to the key <paramref name="subKeyName"/> of the hive, creating it.</summary>
		public static void SetValues(string hiveName, string subKeyName, string[] valueNames, object[] values) {
			string keyName = hiveName.TrimEnd('\\') + "\\" + subKeyName;
			for (int i = 0; i < valueNames.Length; i++)
				Registry.SetValue(keyName, valueNames[i], values[i]);
		}
		/// <summary>Deletes every value of the key <paramref name="subKeyName"/> under <paramref name="keyName"/>.</summary>
		public static void DeleteValues(string keyName, string subKeyName) {
			int hiveEnd = keyName.IndexOf('\\');
			RegistryKey hive = GetHive(hiveEnd < 0 ? keyName : keyName.Substring(0, hiveEnd));
			string path = (hiveEnd < 0 ? string.Empty : keyName.Substring(hiveEnd + 1) + "\\") + subKeyName;
			using (RegistryKey key = hive.OpenSubKey(path, true)) {
				if (key == null)
					return;
				foreach (string name in key.GetValueNames())
					key.DeleteValue(name, false);
			}
		}
		static RegistryKey GetHive(string name) {
			switch (name.ToUpperInvariant()) {
				case "HKEY_CURRENT_USER": return Registry.CurrentUser;
				case "HKEY_LOCAL_MACHINE": return Registry.LocalMachine;
				case "HKEY_CLASSES_ROOT": return Registry.ClassesRoot;
				case "HKEY_USERS": return Registry.Users;
				case "HKEY_CURRENT_CONFIG": return Registry.CurrentConfig;
			}
			throw new ArgumentException("Unknown registry hive: " + name, nameof(name));
		}
	}
}
