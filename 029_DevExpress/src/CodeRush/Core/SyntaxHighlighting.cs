/*
 * Holds the three colors used for insert-expansion text commands, string providers and aliases,
 * starting from fixed defaults. ReloadColors replaces them from the "Core"/"Colors" options
 * storage, switching to ":Dark"-suffixed keys when the theme name contains "Dark". A read failure
 * is logged, and any colors not yet reread keep their earlier values.
 */
using System;
using System.Drawing;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Diagnostics.Core;
using Microsoft.Win32;

namespace DevExpress.CodeRush.Core
{
	//------------------------------------------------------------------------------------------------
	public class SyntaxHighlighting
	{
		//------------------------------------------------------------------------------------------------
		private Color _TextCommand = Color.Red;
		private Color _StringProvider = Color.DarkBlue;
		private Color _Alias = Color.DarkOrange;

		//-------------------------------------------------------------------
		public void ReloadColors(string activeThemeName)
		{
			try
			{
                // Case-sensitive: "Dark Blue" gives true and the key "TextCommand:Dark", while
                // "dark" or a null name gives false and the plain key.
                bool isDarkTheme = IsDarkTheme(activeThemeName);
                string suffix = isDarkTheme ? ":Dark" : "";
				using (DecoupledStorage storage = CodeRush.Options.GetStorage("Core", "Colors"))
				{
					_TextCommand = storage.ReadColor("InsertExpansion", "TextCommand" + suffix, Color.Red);
                    // Only the string-provider default depends on the theme; the other two keep
                    // the same default in both themes.
                    _StringProvider = storage.ReadColor("InsertExpansion", "StringProvider" + suffix, isDarkTheme ? Color.FromArgb(3, 137, 255) : Color.DarkBlue);
                    _Alias = storage.ReadColor("InsertExpansion", "Alias" + suffix, Color.DarkOrange);
				}
			}
			catch (Exception e)
			{
				// Fields assigned before the exception keep their new values, so the colors may
				// end up partly reloaded.
				Log.SendException("Exception raised reading persistent color settings.", e);
			}
		}
        private bool IsDarkTheme(string themeName)
        {
            return !String.IsNullOrEmpty(themeName) ? themeName.Contains("Dark") : false;
        }

		//-------------------------------------------------------------------
		public Color StringProvider { get { return _StringProvider; } }

		//-------------------------------------------------------------------
		public Color TextCommand { get { return _TextCommand; } }

		//-------------------------------------------------------------------
		public Color Alias { get { return _Alias; } }
	}
}
