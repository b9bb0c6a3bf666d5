namespace DevExpress.CodeRush.Interop.OLE
{
    using System;

    /// <summary>
    /// UAS_MASK 3 covers both flag bits, BLOCKED 1 and NOPARENTENABLE 2. NOUNDOABLE 4 lies outside
    /// the mask: the open parent takes no undoable units at all, so nothing may be added to it.
    /// </summary>
    [Flags]
    public enum UASFLAGS
    {
        UAS_BLOCKED = 1,
        UAS_MASK = 3,
        UAS_NOPARENTENABLE = 2,
        UAS_NORMAL = 0,
        UAS_NOUNDOABLE = 4
    }
}
