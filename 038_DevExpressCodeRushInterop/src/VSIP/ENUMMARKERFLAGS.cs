/*
 * Bits combine by OR, and EM_DEFAULT 0 sets none; for example, EM_ENTIREBUFFER | EM_ALLTYPES |
 * EM_SORTDESCENDING gives 7.
 */
namespace DevExpress.CodeRush.Interop.VSIP
{
    using System;

    [Flags]
    public enum ENUMMARKERFLAGS
    {
        EM_ALLTYPES = 2,
        EM_CONTAINED = 0x40,
        EM_DEFAULT = 0,
        EM_ENTIREBUFFER = 1,
        EM_GLYPHINSPAN = 0x10,
        EM_INCLUDEINVISIBLE = 0x20,
        EM_SORTDESCENDING = 4,
        EM_SORTPRIORITY = 8
    }
}
