namespace DevExpress.CodeRush.Interop.OLE
{
    using System;

    /// <summary>
    /// UAS_MASK 3 covers both flag bits, BLOCKED 1 and NOPARENTENABLE 2.
    /// </summary>
    [Flags]
    public enum UASFLAGS
    {
        UAS_BLOCKED = 1,
        UAS_MASK = 3,
        UAS_NOPARENTENABLE = 2,
        UAS_NORMAL = 0
    }
}
