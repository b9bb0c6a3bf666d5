using System;
using System.IO;
using Microsoft.Win32;

namespace DevExpress.CodeRush.Common
{
	/// <summary>
	/// Which kind of folder of a product ZenmeRixPaths.GetPath gives: its plug-ins (roaming, under
	/// the user folder), its product modules (local) or its controls.
	/// </summary>
	public enum PathType
	{
		WindowsAppDataRoamingPreferred,
		WindowsAppDataLocalPreferred,
		Controls
	}

	/// <summary>
	/// The folders the product keeps its per-user data in. One shared instance is created on the
	/// first GetInstance call. The user folder is "CodeRush for VS .NET\{major}.{minor}" under the
	/// user's application data; the solution cache lives in its "SolutionCache" folder unless the
	/// registry names another one (InstallFolder under ...\CodeRush for VS\SolutionCache).
	/// </summary>
	public class ZenmeRixPaths
	{
		const string STR_UserPathBase = "CodeRush for VS .NET";
		const string STR_CacheStorageRoot = "SolutionCache";
		const string STR_RegistryRoot = @"Software\Developer Express\CodeRush for VS";
		const string STR_CacheStorageRegistryRoot = STR_RegistryRoot + @"\SolutionCache";
		const string STR_SettingsFolder = "Settings";
		const string STR_InstallFolder = "InstallFolder";

		const string STR_EngineName = "ZenmeRix";

		static ZenmeRixPaths _Instance;
		string _SchemeName = string.Empty;
		string _UserPath;
		string _CacheStorageRoot;

		static IDXInfoProvider _DXInfoProvider;

		/// <summary>
		/// The package hands in the provider that tells where the product is installed.
		/// </summary>
		public static void SetDXInfoProvider(IDXInfoProvider provider)
		{
			_DXInfoProvider = provider;
		}

		public static ZenmeRixPaths GetInstance()
		{
			if (_Instance == null)
				_Instance = new ZenmeRixPaths();
			return _Instance;
		}

		public string UserPath
		{
			get
			{
				if (_UserPath == null)
				{
					System.Version version = typeof(ZenmeRixPaths).Assembly.GetName().Version;
					string versionFolder = string.Format("{0}.{1}", version.Major, version.Minor);
					_UserPath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), STR_UserPathBase), versionFolder);
				}
				return _UserPath;
			}
		}

		public string CacheStorageRoot
		{
			get
			{
				if (_CacheStorageRoot == null)
				{
					_CacheStorageRoot = ReadCacheStoragePathFromRegistry();
					if (string.IsNullOrEmpty(_CacheStorageRoot))
						_CacheStorageRoot = Path.Combine(UserPath, STR_CacheStorageRoot);
				}
				return _CacheStorageRoot;
			}
		}

		/// <summary>
		/// The folder the product's assemblies are installed in.
		/// </summary>
		public string InstallPath
		{
			get { return Path.GetDirectoryName(typeof(ZenmeRixPaths).Assembly.Location); }
		}

		/// <summary>
		/// The settings shipped with the product, in its install folder; they are only read.
		/// </summary>
		public string SettingsInstallPath
		{
			get { return Path.Combine(InstallPath, STR_SettingsFolder); }
		}

		/// <summary>
		/// The user's own settings, under the user folder; settings are written here, and read
		/// from here first.
		/// </summary>
		public string SettingsPreferredPath
		{
			get { return GetSchemeFolderPath(_SchemeName); }
		}

		/// <summary>
		/// The folder of a scheme's settings: the user's settings folder for the default scheme
		/// (no name or "Default"), else the scheme's own folder under its "Schemes" folder.
		/// </summary>
		public string GetSchemeFolderPath(string schemeName)
		{
			string settings = Path.Combine(UserPath, STR_SettingsFolder);
			if (string.IsNullOrEmpty(schemeName) || schemeName == "Default")
				return settings;
			return Path.Combine(Path.Combine(settings, "Schemes"), schemeName);
		}

		/// <summary>
		/// The registry key (under the current user or the machine) the product keeps its values in.
		/// </summary>
		public string RegistryRoot
		{
			get { return STR_RegistryRoot; }
		}

		/// <summary>
		/// Where the settings file at the relative path is shipped with the product.
		/// </summary>
		public string GetInstalledFilePath(string relativePath)
		{
			return Path.Combine(SettingsInstallPath, relativePath);
		}

		/// <summary>
		/// Where the settings file at the relative path is written: always the user's settings.
		/// </summary>
		public string GetSettingsWritePath(string relativePath)
		{
			return Path.Combine(SettingsPreferredPath, relativePath);
		}

		/// <summary>
		/// Where the settings file at the relative path is read: the user's copy once there is one,
		/// else the copy shipped with the product.
		/// </summary>
		public string GetSettingsReadPath(string relativePath)
		{
			string userFile = GetSettingsWritePath(relativePath);
			return File.Exists(userFile) ? userFile : GetInstalledFilePath(relativePath);
		}

		/// <summary>
		/// Moves the user folder (settings, plug-ins, logs) to the given folder.
		/// </summary>
		public void UpdateUserPath(string path)
		{
			_UserPath = path;
			_CacheStorageRoot = null;
		}

		/// <summary>
		/// The user folder the registry names in place of the default one, if any.
		/// </summary>
		public string UserOverridePath
		{
			get { return ReadValue("UserOverridePath") as string; }
		}

		/// <summary>
		/// A folder of the named product ("ZenmeRix" is the engine itself) under the user folder.
		/// </summary>
		public string GetPath(string productName, PathType pathType)
		{
			string root = string.Equals(productName, STR_EngineName, StringComparison.OrdinalIgnoreCase) ? UserPath : Path.Combine(UserPath, productName);
			switch (pathType)
			{
				case PathType.WindowsAppDataLocalPreferred:
					return Path.Combine(root, "ProductModules");
				case PathType.Controls:
					return Path.Combine(root, "Controls");
				default:
					return Path.Combine(root, "PlugIns");
			}
		}

		/// <summary>
		/// The products installed beside the engine: the subkeys of the registry's Products key.
		/// </summary>
		public string[] GetInstalledProducts()
		{
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(STR_RegistryRoot + @"\Products"))
				return key == null ? new string[0] : key.GetSubKeyNames();
		}

		/// <summary>
		/// Whether a full product (CodeRush or Refactor, beyond the engine and its free edition) is
		/// installed; that product's own package loads then, so this one doesn't load automatically.
		/// </summary>
		public bool IsFullProductsInstalled()
		{
			foreach (string product in GetInstalledProducts())
				if (string.Equals(product, "CodeRush", StringComparison.OrdinalIgnoreCase) || string.Equals(product, "Refactor", StringComparison.OrdinalIgnoreCase))
					return true;
			return false;
		}

		/// <summary>
		/// The IDE's UI contexts that load the product, as the installed products' package
		/// configurations name them; null when the install provider knows none.
		/// </summary>
		public string[] GetAutoLoadContexts()
		{
			return _DXInfoProvider == null ? null : _DXInfoProvider.GetAutoLoadContexts();
		}

		public string PlugInsPath
		{
			get { return GetPath(STR_EngineName, PathType.WindowsAppDataRoamingPreferred); }
		}

		/// <summary>
		/// The plug-ins shipped with the engine, in its install folder.
		/// </summary>
		public string SystemPlugInsPath
		{
			get { return Path.Combine(InstallPath, "SystemPlugIns"); }
		}

		public string CommunityPlugInsPath
		{
			get { return Path.Combine(CommunityPath, "PlugIns"); }
		}

		public string CommunitySystemPath
		{
			get { return Path.Combine(CommunityPath, "System"); }
		}

		/// <summary>
		/// The community folder (with its PlugIns and System folders): the one the user set, else
		/// the default one under the user folder.
		/// </summary>
		public string CommunityPath
		{
			get { return GetCommunityPath() ?? GetDefaultCommunityPath(); }
		}

		/// <summary>
		/// The community folder the user set (kept in the registry); null while none is set.
		/// </summary>
		public string GetCommunityPath()
		{
			return ReadValue("CommunityPath") as string;
		}

		public string GetDefaultCommunityPath()
		{
			return Path.Combine(UserPath, "Community");
		}

		public void SetCommunityPath(string path)
		{
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(STR_RegistryRoot))
				key.SetValue("CommunityPath", path);
		}

		/// <summary>
		/// A settings folder that stands in for the user's one while it is set (an embedding sets
		/// it to the install folder).
		/// </summary>
		public string SettingsOverridePath { get; set; }

		/// <summary>
		/// The community folders of this session: the registry may point them elsewhere.
		/// </summary>
		public string SeanceCommunityPlugInsPath
		{
			get { return (ReadValue("CommunityPlugInsPath") as string) ?? CommunityPlugInsPath; }
		}

		public string SeanceCommunitySystemPath
		{
			get { return (ReadValue("CommunitySystemPath") as string) ?? CommunitySystemPath; }
		}

		/// <summary>
		/// Whether the plug-in files are read ahead on a background thread.
		/// </summary>
		public bool UseAsyncLoading
		{
			get { return ReadFlag("UseAsyncLoading"); }
		}

		/// <summary>
		/// Whether closing by the user is remembered, so the next start doesn't load automatically.
		/// </summary>
		public bool RememberLoadStatus
		{
			get { return ReadFlag("RememberLoadStatus"); }
		}

		/// <summary>
		/// Whether the user closed the product last time, so it isn't loaded automatically.
		/// </summary>
		public bool LoadManually
		{
			get { return ReadFlag("LoadManually"); }
		}

		public void SetLoadManuallyValue(bool value)
		{
			WriteFlag("LoadManually", value);
		}

		public void SetRememberLoadStatus(bool value)
		{
			WriteFlag("RememberLoadStatus", value);
		}

		public void SetUseAsyncLoading(bool value)
		{
			WriteFlag("UseAsyncLoading", value);
		}

		/// <summary>
		/// The settings scheme the registry names; an empty name is the default settings.
		/// </summary>
		public string OptionsSchemeName
		{
			get { return (ReadValue("OptionsScheme") as string) ?? string.Empty; }
		}

		/// <summary>
		/// Settings of a named scheme are kept in its own folder under the user's settings.
		/// </summary>
		public void SetCurrentScheme(string schemeName)
		{
			_SchemeName = schemeName;
		}

		public string LogPath
		{
			get { return Path.Combine(UserPath, "Logs"); }
		}

		public string GetLogFilePath(string baseFileName)
		{
			return Path.Combine(LogPath, baseFileName + ".xml");
		}

		/// <summary>
		/// Makes the log folder, and keeps the previous log of that name as its ".old" copy.
		/// </summary>
		public void PrepareLogFile(string baseFileName)
		{
			Directory.CreateDirectory(LogPath);
			string fileName = GetLogFilePath(baseFileName);
			if (!File.Exists(fileName))
				return;
			string oldFileName = Path.Combine(LogPath, baseFileName + ".old.xml");
			if (File.Exists(oldFileName))
				File.Delete(oldFileName);
			File.Move(fileName, oldFileName);
		}

		static object ReadValue(string name)
		{
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(STR_RegistryRoot))
				return key == null ? null : key.GetValue(name);
		}

		static void WriteFlag(string name, bool value)
		{
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(STR_RegistryRoot))
				key.SetValue(name, value ? 1 : 0, RegistryValueKind.DWord);
		}

		static bool ReadFlag(string name)
		{
			object value = ReadValue(name);
			return value is int && (int)value == 1;
		}

		static string ReadCacheStoragePathFromRegistry()
		{
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(STR_CacheStorageRegistryRoot))
				return key == null ? null : key.GetValue(STR_InstallFolder) as string;
		}
	}
}
