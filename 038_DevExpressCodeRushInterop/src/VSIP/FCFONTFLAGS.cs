/*
 * Only bit 31 is used, which needs the uint base type.
 */
namespace DevExpress.CodeRush.Interop.VSIP
{
    using System;

    [Flags]
    public enum FCFONTFLAGS : uint
    {
        FCFF_TRACK_PLAINTEXT_BOLD = 0x80000000
    }
}
