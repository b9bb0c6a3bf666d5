/*
 * Every value shares bit 0x10000 and differs only in 0x100, 0x200 or 0x400.
 */
namespace DevExpress.CodeRush.Interop.VSIP
{
    public enum FRAMECLOSE : uint
    {
        FRAMECLOSE_NoSave = 0x10100,
        FRAMECLOSE_PromptSave = 0x10400,
        FRAMECLOSE_SaveIfDirty = 0x10200
    }
}
