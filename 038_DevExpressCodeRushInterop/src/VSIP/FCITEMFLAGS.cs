/*
 * Distinct bits from 1 to 0x20 that combine by OR; for example, ALLOWFGCHANGE | ALLOWBGCHANGE is
 * 6.
 */
namespace DevExpress.CodeRush.Interop.VSIP
{
    public enum FCITEMFLAGS : uint
    {
        FCIF_ALLOWBGCHANGE = 4,
        FCIF_ALLOWBOLDCHANGE = 8,
        FCIF_ALLOWCUSTOMCOLORS = 0x10,
        FCIF_ALLOWFGCHANGE = 2,
        FCIF_ISMARKER = 1,
        FCIF_PLAINTEXT = 0x20
    }
}
