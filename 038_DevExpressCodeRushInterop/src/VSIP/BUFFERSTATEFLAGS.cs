/*
 * Bits combine by OR; for example, read-only for both user and file system gives 3.
 */
namespace DevExpress.CodeRush.Interop.VSIP
{
    using System;

    [Flags]
    public enum BUFFERSTATEFLAGS
    {
        BSF_FILESYS_READONLY = 2,
        BSF_MODIFIED = 4,
        BSF_RESERVED = -8,
        BSF_SUPPRESS_UI = 8,
        BSF_USER_READONLY = 1
    }
}
