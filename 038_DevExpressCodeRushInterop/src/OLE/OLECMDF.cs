namespace DevExpress.CodeRush.Interop.OLE
{
    using System;

    /// <summary>
    /// The state of a command that QueryStatus reports in OLECMD.cmdf.
    /// </summary>
    [Flags]
    public enum OLECMDF
    {
        OLECMDF_SUPPORTED = 1,
        OLECMDF_ENABLED = 2,
        OLECMDF_LATCHED = 4,
        OLECMDF_NINCHED = 8,
        OLECMDF_INVISIBLE = 16,
        OLECMDF_DEFHIDEONCTXTMENU = 32
    }
}
