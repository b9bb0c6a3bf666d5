/*
 * GDF_TOPEDGE | GDF_BOTTOMEDGE gives 6, and GDF_DEFAULT 0 sets none.
 */
namespace DevExpress.CodeRush.Interop.VSIP
{
    using System;

    [Flags]
    public enum GLYPHDRAWFLAGS : uint
    {
        GDF_BOTTOMEDGE = 4,
        GDF_DEFAULT = 0,
        GDF_MULTILINE = 1,
        GDF_TOPEDGE = 2
    }
}
