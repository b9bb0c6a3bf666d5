/*
 * Lists the brush keys used to theme the scroll bar. The first member is set to 0 explicitly, so
 * the others follow as 1 through 4.
 */
namespace DevExpress.CodeRush.Intellisense.IntelliRush.Themes {
    public enum ScrollBarThemeKey {
        ScrollBarBrush=0,
        ScrollBarThumbBorderBrush,
        ScrollBarDisabledBackgroundBrush,
        ScrollBarThumbPressedBackgroundBrush,
        ScrollBarThumbMouseOverBackgroundBrush
    }
}
