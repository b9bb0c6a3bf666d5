/*
 * Builds a WPF ResourceDictionary for the running Visual Studio's colour theme by choosing a XAML
 * resource from the IDE version. It returns null when no version check matches or when any step
 * throws.
 */
using System;
using System.Reflection;
using System.Windows;
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.VSCore.VsThemes {
	public class VsThemeManager {
		public static ResourceDictionary GetVsColorThemeDictionary() {
			try {
				string version = null;
				// The checks cover 10, 11, 12 and 14 only; any other version leaves version null,
				// so the method returns null.
				if (Manager.IsVs10())
					version = "10";
				else if (Manager.IsVs11())
					version = "11";
				else if (Manager.IsVs12())
					version = "12";
				else if (Manager.IsVs14())
					version = "14";
				if (string.IsNullOrEmpty(version))
					return null;
                var assemblyName = typeof(VsThemeManager).Assembly.GetName().Name;
                // With an assembly named X and version 12, the source is
                // "/X12;component/Themes/VsTheme.xaml", a pack URI into an assembly whose name is
                // this assembly's name with the version appended.
                var sourceToUse = String.Format("/{0}{1};component/Themes/VsTheme.xaml", assemblyName, version);
                // Setting Source loads the dictionary right away, so a missing assembly or
                // resource throws here, and the catch below turns that into null.
                return new ResourceDictionary() { Source = new Uri(sourceToUse, UriKind.RelativeOrAbsolute) };
			}
			catch { return null; }
		}
	}
}
