/*
 * Distinct bits that combine; for example, READONLY | LOADDEFAULTS gives 3.
 */
namespace DevExpress.CodeRush.Interop.VSIP
{
    public enum FCSTORAGEFLAGS : uint
    {
        FCSF_LOADDEFAULTS = 2,
        FCSF_NOAUTOCOLORS = 8,
        FCSF_PROPAGATECHANGES = 4,
        FCSF_READONLY = 1
    }
}
