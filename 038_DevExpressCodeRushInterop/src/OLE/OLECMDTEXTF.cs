/*
 * Selects name or status text; NONE 0 requests neither.
 */
namespace DevExpress.CodeRush.Interop.OLE
{
    using System;

    [Flags]
    public enum OLECMDTEXTF
    {
        OLECMDTEXTF_NAME = 1,
        OLECMDTEXTF_NONE = 0,
        OLECMDTEXTF_STATUS = 2
    }
}
