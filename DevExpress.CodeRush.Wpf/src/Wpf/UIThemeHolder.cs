using System;

namespace DevExpress.CodeRush.Wpf {
	/// <summary>
	/// The theme of the engine's windows (the name of the IDE theme it follows, such as "VS2017Dark");
	/// setting another raises ThemeChanged.
	/// </summary>
	public class UIThemeHolder {
		public const string DefaultTheme = "VS2017Light";
		static readonly UIThemeHolder instance = new UIThemeHolder();
		string activeTheme = DefaultTheme;

		public static UIThemeHolder Instance => instance;

		public event EventHandler ThemeChanged;

		public string ActiveTheme {
			get { return activeTheme; }
			set {
				string theme = string.IsNullOrEmpty(value) ? DefaultTheme : value;
				if (theme == activeTheme)
					return;
				activeTheme = theme;
				ThemeChanged?.Invoke(this, EventArgs.Empty);
			}
		}
		public bool IsDarkTheme => activeTheme.IndexOf("Dark", StringComparison.OrdinalIgnoreCase) >= 0;
	}
}
