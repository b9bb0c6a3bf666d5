/*
 * FF_DEFAULT 0 means plain text; bold with strikethrough is 3.
 */
namespace DevExpress.CodeRush.Interop.VSIP
{
    using System;

    [Flags]
    public enum FONTFLAGS : uint
    {
        FF_BOLD = 1,
        FF_DEFAULT = 0,
        FF_STRIKETHROUGH = 2
    }
}
