/*
 * EncMask isolates the top nibble: 0x10000001 masks to Enc, leaving Break in the low bits.
 */
namespace DevExpress.CodeRush.Interop.VSIP
{
    public enum DBGMODE : uint
    {
        DBGMODE_Break = 1,
        DBGMODE_Design = 0,
        DBGMODE_Enc = 0x10000000,
        DBGMODE_EncMask = 0xf0000000,
        DBGMODE_Run = 2
    }
}
