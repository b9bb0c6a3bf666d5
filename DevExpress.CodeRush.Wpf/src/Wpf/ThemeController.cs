using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Core;

namespace DevExpress.CodeRush.Wpf {
	/// <summary>
	/// Keeps an element in the engine's theme: while attached, the element takes the active theme's
	/// name (its descendants inherit it) and, when allowed, the theme's panel background and text colour,
	/// and follows each change of the theme.
	/// </summary>
	public class ThemeController : Behavior<FrameworkElement> {
		public bool CanChangePanelAndTextDefaults { get; set; } = true;

		public static void SetTheme(DependencyObject element, string theme) {
			if (element == null)
				return;
			ThemeManager.SetThemeName(element, theme);
			ApplyDefaults(element, theme);
		}
		static void ApplyDefaults(DependencyObject element, string theme) {
			bool dark = (theme ?? string.Empty).IndexOf("Dark", StringComparison.OrdinalIgnoreCase) >= 0;
			Brush background = new SolidColorBrush(dark ? Color.FromRgb(0x25, 0x25, 0x26) : Color.FromRgb(0xF5, 0xF5, 0xF5));
			Brush foreground = dark ? Brushes.Gainsboro : Brushes.Black;
			if (element is Panel panel)
				panel.Background = background;
			else if (element is Control control) {
				control.Background = background;
				control.Foreground = foreground;
			}
			TextElement.SetForeground(element, foreground);
		}
		protected override void OnAttached() {
			base.OnAttached();
			UIThemeHolder.Instance.ThemeChanged += ThemeHolder_ThemeChanged;
			Apply();
		}
		protected override void OnDetaching() {
			UIThemeHolder.Instance.ThemeChanged -= ThemeHolder_ThemeChanged;
			base.OnDetaching();
		}
		void ThemeHolder_ThemeChanged(object sender, EventArgs e) {
			Apply();
		}
		void Apply() {
			FrameworkElement element = AssociatedObject;
			if (element == null)
				return;
			string theme = UIThemeHolder.Instance.ActiveTheme;
			if (CanChangePanelAndTextDefaults)
				SetTheme(element, theme);
			else
				ThemeManager.SetThemeName(element, theme);
		}
	}
}
