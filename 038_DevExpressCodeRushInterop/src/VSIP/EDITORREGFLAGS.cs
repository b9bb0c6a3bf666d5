/*
 * A single flag bit, 1; a value of 0 means no options are set.
 */
namespace DevExpress.CodeRush.Interop.VSIP
{
    using System;

    [Flags]
    public enum EDITORREGFLAGS
    {
        RIEF_ENABLECACHING = 1
    }
}
