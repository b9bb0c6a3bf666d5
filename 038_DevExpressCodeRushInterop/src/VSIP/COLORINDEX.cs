/*
 * Palette indices, several of which share a value: USERTEXT and SYSTEXT both use 0 and 1.
 */
namespace DevExpress.CodeRush.Interop.VSIP
{
    public enum COLORINDEX
    {
        CI_AQUAMARINE = 9,
        CI_BLACK = 2,
        CI_BLUE = 15,
        CI_BROWN = 6,
        CI_CYAN = 0x11,
        CI_DARKBLUE = 7,
        CI_DARKGRAY = 11,
        CI_DARKGREEN = 5,
        /// <summary>
        /// Fixed colors run from BLACK 2 through CYAN 17 inclusive, 16 entries, so a loop over them
        /// must use &lt;= CI_LASTFIXEDCOLOR.
        /// </summary>
        CI_FIRSTFIXEDCOLOR = 2,
        CI_FORBIDCUSTOMIZATION = 0x1a,
        CI_GREEN = 13,
        CI_LASTFIXEDCOLOR = 0x11,
        CI_LIGHTGRAY = 10,
        CI_MAGENTA = 0x10,
        CI_MAROON = 4,
        /// <summary>
        /// 25 counts indices 0 through 24, ending at CI_SYSPLAINTEXT_BK; CI_FORBIDCUSTOMIZATION 26
        /// lies beyond it.
        /// </summary>
        CI_PALETTESIZE = 0x19,
        CI_PURPLE = 8,
        CI_RED = 12,
        CI_SYSINACTSEL_BK = 0x15,
        CI_SYSINACTSEL_FG = 20,
        CI_SYSPLAINTEXT_BK = 0x18,
        CI_SYSPLAINTEXT_FG = 0x17,
        CI_SYSSEL_BK = 0x13,
        CI_SYSSEL_FG = 0x12,
        CI_SYSTEXT_BK = 1,
        CI_SYSTEXT_FG = 0,
        CI_SYSWIDGETMGN_BK = 0x16,
        CI_USERTEXT_BK = 1,
        CI_USERTEXT_FG = 0,
        CI_WHITE = 3,
        CI_YELLOW = 14
    }
}
