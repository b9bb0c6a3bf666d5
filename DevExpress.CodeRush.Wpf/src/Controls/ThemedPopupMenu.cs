using System;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;

namespace DevExpress.CodeRush.Wpf.Controls {
	/// <summary>A popup menu shown in the engine's active theme.</summary>
	public class ThemedPopupMenu : PopupMenu {
		protected override void OnOpened(EventArgs e) {
			ThemeManager.SetThemeName(this, UIThemeHolder.Instance.ActiveTheme);
			if (Child != null)
				ThemeManager.SetThemeName(Child, UIThemeHolder.Instance.ActiveTheme);
			base.OnOpened(e);
		}
	}
}
