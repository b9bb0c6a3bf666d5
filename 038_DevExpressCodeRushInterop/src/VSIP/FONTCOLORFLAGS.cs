/*
 * Distinct bits that combine by OR; for example, MUSTRESTART | SAVEALL is 5.
 */
namespace DevExpress.CodeRush.Interop.VSIP
{
    public enum FONTCOLORFLAGS : uint
    {
        FCF_AUTOFONT = 0x10,
        FCF_MUSTRESTART = 1,
        FCF_ONLYNEWINSTANCES = 8,
        FCF_ONLYTTFONTS = 2,
        FCF_SAVEALL = 4
    }
}
