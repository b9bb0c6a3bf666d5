using System;
using System.IO;
using Microsoft.Win32;

namespace DevExpress.CodeRush.Common
{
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

		static ZenmeRixPaths _Instance;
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
					Version version = typeof(ZenmeRixPaths).Assembly.GetName().Version;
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
			get { return Path.Combine(UserPath, STR_SettingsFolder); }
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

		static string ReadCacheStoragePathFromRegistry()
		{
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(STR_CacheStorageRegistryRoot))
				return key == null ? null : key.GetValue(STR_InstallFolder) as string;
		}
	}
}
