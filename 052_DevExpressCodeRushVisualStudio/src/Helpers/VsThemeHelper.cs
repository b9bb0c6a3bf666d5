/*
 * Reads the current Visual Studio color theme's id or name from SVsColorThemeService, binding
 * CurrentTheme and its members at run time through dynamic; when the provider has no such service,
 * each method returns Guid.Empty or an empty string.
 */
using System;
using DevExpress.CodeRush.Common;
using System.Runtime.InteropServices;

namespace DevExpress.CodeRush.VisualStudio.Helpers
{
	partial class VsThemeHelper
	{
		public Guid GetCurrentThemeGuid(IServiceProvider serviceProvider)
		{
			var provider = serviceProvider.GetService(typeof(SVsColorThemeService));
			if (provider == null)
				return Guid.Empty;
			dynamic service = provider;
			dynamic theme = service.CurrentTheme;
			Guid id = theme.ThemeId;
			return id;
		}

		public string GetCurrentThemeName(IServiceProvider serviceProvider)
		{
			var provider = serviceProvider.GetService(typeof(SVsColorThemeService));
			if (provider == null)
				return string.Empty;
			dynamic service = provider;
			dynamic theme = service.CurrentTheme;
			string id = theme.Name;
			return id;
		}
	}
}
