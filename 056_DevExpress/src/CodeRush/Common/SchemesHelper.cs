using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;

namespace DevExpress.CodeRush.Common
{
	public delegate void SchemeChangedEventHandler(EventArgs ea);

	/// <summary>
	/// The option schemes: "Default" (the user's settings folder) and each folder under the
	/// settings' "Schemes" folder. Switching remembers the scheme in the registry (where
	/// ZenmeRixPaths.OptionsSchemeName reads it) and points the settings at its folder.
	/// </summary>
	public static class SchemesHelper
	{
		public const string STR_DefaultScheme = "Default";

		public static event SchemeChangedEventHandler SchemeChanged;

		public static List<string> GetSchemesList()
		{
			List<string> result = new List<string>();
			result.Add(STR_DefaultScheme);
			string schemesFolder = Path.Combine(ZenmeRixPaths.GetInstance().GetSchemeFolderPath(STR_DefaultScheme), "Schemes");
			if (!Directory.Exists(schemesFolder))
				return result;
			List<string> names = new List<string>();
			foreach (string folder in Directory.GetDirectories(schemesFolder))
			{
				string name = Path.GetFileName(folder);
				if (!string.Equals(name, STR_DefaultScheme, StringComparison.OrdinalIgnoreCase))
					names.Add(name);
			}
			names.Sort(StringComparer.OrdinalIgnoreCase);
			result.AddRange(names);
			return result;
		}

		public static void SwitchScheme(string schemeName)
		{
			if (string.IsNullOrEmpty(schemeName))
				schemeName = STR_DefaultScheme;
			ZenmeRixPaths paths = ZenmeRixPaths.GetInstance();
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(paths.RegistryRoot))
				key.SetValue("OptionsScheme", schemeName);
			paths.SetCurrentScheme(schemeName);
			Directory.CreateDirectory(paths.SettingsPreferredPath);
			if (SchemeChanged != null)
				SchemeChanged(EventArgs.Empty);
		}
	}
}
