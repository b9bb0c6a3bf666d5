/*
 * Shared color logic for hint appearances: SetColor copies a named color from the Hinting group
 * into a nullable field, and SelectColor prefers that field, falling back to a light or dark
 * default chosen by theme.
 */
using System.Drawing;
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.Core
{
	public abstract class HintAppearanceBase
	{
		public abstract ColorSettingGroup HintingColors { get; }

		public const string STR_Hinting = "Hinting";

		public abstract void UpdateColors();
		public abstract bool UsePaintingOptions { get; set; }
		public abstract bool IsDarkThemeEnabled();

		protected void SetColor(string name, ref Color? color)
		{
			// With options off or no group, the field is cleared to null, so the default is used.
			var setting = UsePaintingOptions && HintingColors != null ? HintingColors[name] : null;
			if(setting != null)
				color = setting.Color;
			else
				color = null;
		}
		protected Color SelectColor(Color? hintingColor, Color defaultColorLite, Color defaultColorDark)
		{
			if(UsePaintingOptions && hintingColor.HasValue)
				return hintingColor.Value;
			return IsDarkThemeEnabled() ? defaultColorDark : defaultColorLite;
		}

	}
}
