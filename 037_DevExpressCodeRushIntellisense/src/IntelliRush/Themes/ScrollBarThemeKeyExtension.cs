/*
 * Makes the scroll bar keys usable as theme keys by passing ScrollBarThemeKey to
 * ThemeKeyExtensionBase.
 */
using DevExpress.Xpf.Utils.Themes;

namespace DevExpress.CodeRush.Intellisense.IntelliRush.Themes {
    public class ScrollBarThemeKeyExtension : ThemeKeyExtensionBase<ScrollBarThemeKey> {
    }
}
